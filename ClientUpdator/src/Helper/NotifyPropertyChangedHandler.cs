/*
 * Base class implementing INotifyPropertyChanged. RaisePropertyChanged fires the event with the
 * given name, or with the calling member's name when none is passed, and does nothing when there
 * are no subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ClientUpdator.Helper
{
    public class NotifyPropertyChangedHandler : INotifyPropertyChanged
    {
      
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
