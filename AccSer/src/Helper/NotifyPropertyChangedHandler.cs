/*
 * A base class for view models: RaisePropertyChanged raises
 * INotifyPropertyChanged.PropertyChanged, and a setter that passes no argument sends its own
 * member name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AccSer.Helper
{
    public class NotifyPropertyChangedHandler : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the event is null, so nothing is raised and nothing throws.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
