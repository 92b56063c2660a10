/*
 * Base for the models; it gives each one an integer Id that raises PropertyChanged when set, plus
 * the shared notification helper.
 */
using ClientUpdator.Helper;

namespace ClientUpdator.Models
{
    public class ModelBase : NotifyPropertyChangedHandler
    {
     
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set 
            { 
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }

    }
}
