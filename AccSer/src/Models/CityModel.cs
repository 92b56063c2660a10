/*
 * A city row for lists and combo boxes. ToString returns Title, so a control without a template
 * shows the city's name.
 */
namespace AccSer.Models
{
    /// <summary>
    /// A city of a province, shown by title.
    /// </summary>
    public class CityModel : ModelBase
    {
        #region Fields
        private string _Title;
        private int _LinkStateId;
        #endregion

        #region Properties
        public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged("Title"); } }
        /// <summary>
        /// Id of the state this city is linked to.
        /// </summary>
        public int LinkStateId { get { return _LinkStateId; } set { _LinkStateId = value; RaisePropertyChanged("LinkStateId"); } }
        #endregion

        #region Motheds
        public override string ToString()
        {
            return Title;
        }

        #endregion
    }
}
