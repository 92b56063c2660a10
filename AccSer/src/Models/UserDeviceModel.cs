/*
 * Records one device a user signs in from: its origin, device id, last login time and Firebase
 * push token, plus the owning user both as an id and as a UserModel. Each setter stores the value
 * and raises a change notice named after the property.
 */
using System;

namespace AccSer.Models
{
    public class UserDeviceModel : ModelBase
    {
        #region Fields
        private string _Origin;
        private string _DeviceId;
        private DateTime _LastLogin;
        private string _FirebaseToken;
        private int _LinkUserId;
        private UserModel _User;
        #endregion

        #region Properties
        public string Origin { get { return _Origin; } set { _Origin = value; RaisePropertyChanged("Origin"); } }
        public string DeviceId { get { return _DeviceId; } set { _DeviceId = value; RaisePropertyChanged("DeviceId"); } }
        public DateTime LastLogin { get { return _LastLogin; } set { _LastLogin = value; RaisePropertyChanged("LastLogin"); } }
        public string FirebaseToken { get { return _FirebaseToken; } set { _FirebaseToken = value; RaisePropertyChanged("FirebaseToken"); } }
        /// <summary>
        /// LinkUserId and User are stored independently, so assigning one does not update the
        /// other.
        /// </summary>
        public int LinkUserId { get { return _LinkUserId; } set { _LinkUserId = value; RaisePropertyChanged("LinkUserId"); } }
        public UserModel User { get { return _User; } set { _User = value; RaisePropertyChanged("User"); } }

        #endregion
    }
}
