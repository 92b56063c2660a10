/*
 * Bindable serial type with a title, a default term in months and a background colour kept as a
 * string.
 */
namespace ClientUpdator.Models
{
    public class SerialTypeModel : ModelBase
    {
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                RaisePropertyChanged("Title");
            }
        }
        private int _DefaultMonthLength;

        public int DefaultMonthLength
        {
            get { return _DefaultMonthLength; }
            set 
            {  
                _DefaultMonthLength = value;
                RaisePropertyChanged("DefaultMonthLength");
            }
        }
        private string _BackColor;

        public string BackColor
        {
            get { return _BackColor; }
            set
            {
                _BackColor = value;
                RaisePropertyChanged("BackColor");
            }
        }

        /// <summary>
        /// Lets list controls that display the object show its title; returns null while Title is
        /// unset.
        /// </summary>
        public override string ToString()
        {
            return this.Title;
        }
    }
}
