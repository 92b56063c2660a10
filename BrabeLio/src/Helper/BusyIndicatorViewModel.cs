/*
 * Keeps a busy flag for binding; ShowBusy and Dismiss only set IsBusy, whose setter reports the
 * change.
 */
using System.ComponentModel;

namespace BrabeLio.Helper
{
    public class BusyIndicatorViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _IsBusy;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                // Raised on every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        public void ShowBusy()
        {
            this.IsBusy = true;
        }

        public void Dismiss()
        {
            this.IsBusy = false;
        }
    }
}
