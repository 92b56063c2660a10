/*
 * Bindable agent record in which each property stores its value and raises PropertyChanged under
 * its own name on every set, even when the value is unchanged.
 */
namespace ClientUpdator.Models
{
    /// <summary>
    /// Id and the notification helper come from ModelBase.
    /// </summary>
    public class AgentModel : ModelBase
    {
        private string _Address;

        public string Address
        {
            get { return _Address; }
            set 
            { 
                _Address = value;
                RaisePropertyChanged("Address");
            }
        }
        private string _Tell;

        public string Tell
        {
            get { return _Tell; }
            set
            {
                _Tell = value;
                RaisePropertyChanged("Tell");
            }
        }
        private string _Fax;

        public string Fax
        {
            get { return _Fax; }
            set
            {
                _Fax = value;
                RaisePropertyChanged("Fax");
            }
        }
        /// <summary>
        /// Nullable link id. User holds the linked object, and the two are set independently, so
        /// nothing here keeps them in agreement.
        /// </summary>
        private int? _LinkUserId;

        public int? LinkUserId
        {
            get { return _LinkUserId; }
            set
            {
                _LinkUserId = value;
                RaisePropertyChanged("LinkUserId");
            }
        }
        private UserModel _User;

        public UserModel User
        {
            get { return _User; }
            set
            {
                _User = value;
                RaisePropertyChanged("User");
            }
        }
        /// <summary>
        /// Agents start active, while IsAgent and IsMarketer start false. The three flags are
        /// independent, so IsAgent and IsMarketer may both be true at once.
        /// </summary>
        private bool _IsActive = true;

        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                _IsActive = value;
                RaisePropertyChanged("IsActive");
            }
        }
        private bool _IsAgent = false;

        public bool IsAgent
        {
            get { return _IsAgent; }
            set
            {
                _IsAgent = value;
                RaisePropertyChanged("IsAgent");
            }
        }
        private bool _IsMarketer = false;

        public bool IsMarketer
        {
            get { return _IsMarketer; }
            set
            {
                _IsMarketer = value;
                RaisePropertyChanged("IsMarketer");
            }
        }

    }
}
