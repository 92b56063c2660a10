/*
 * Holds a serial type's title, default month length and back color string; each setter stores its
 * value, then calls the base RaisePropertyChanged with the property's name, and the text form of
 * the object is its title.
 */
namespace AccSer.Models
{
    public class SerialTypeModel : ModelBase
    {
        #region Fields
        private string _Title;
        private int _DefaultMonthLength;
        private string _BackColor;

        #endregion

        #region Properties
        public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged("Title"); } }
        public int DefaultMonthLength { get { return _DefaultMonthLength; } set { _DefaultMonthLength = value; RaisePropertyChanged("DefaultMonthLength"); } }
        public string BackColor { get { return _BackColor; } set { _BackColor = value; RaisePropertyChanged("BackColor"); } }


        #endregion

        #region Motheds
        /// <summary>
        /// Returns Title unchanged, so the result is null until a title has been assigned.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        #endregion
    }
}
