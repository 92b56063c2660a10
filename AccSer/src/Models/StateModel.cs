/*
 * Holds a state's title, which raises a change notice when set, and its list of cities; ToString
 * yields the title.
 */
using System.Collections.Generic;

namespace AccSer.Models
{
    public class StateModel : ModelBase
    {
        #region Fields
        private string _Title;
        #endregion

        #region Properties
        public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged("Title"); } }


        /// <summary>
        /// Plain auto-property that stays null until assigned; replacing the list raises no change
        /// notice.
        /// </summary>
        public List<CityModel> Cities { get; set; }
        #endregion

        #region Motheds
        public override string ToString()
        {
            return Title;
        }

        #endregion
    }
}
