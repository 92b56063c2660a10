/*
 * Base for the models below, adding an integer Id whose setter always calls RaisePropertyChanged,
 * even when the value is unchanged.
 */
using AccSer.Helper;

namespace AccSer.Models
{
    public class ModelBase : NotifyPropertyChangedHandler
    {
        private int _Id;

        public int Id {
            get { return _Id; }
            set {
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }
    }
}
