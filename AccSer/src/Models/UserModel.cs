/*
 * Carries a user account's profile, role flags, last login time, captcha and SMS values, ranking,
 * optional city, token, serial list and online status. Most properties store into a backing field
 * and then raise a change notice with the property's name, so bound views see each edit. Token,
 * Serials and OnlineStatus are auto-properties that notify nothing. No setter checks or transforms
 * its value.
 */
using System;
using System.Collections.Generic;

namespace AccSer.Models
{
    public class UserModel : ModelBase
    {
        #region Fields
        private string _MobileNumber;
        private string _Password;
        private string _DisplayName;
        private string _Address;
        private string _Tell;
        private string _CompanyName;
        private bool _SmsIsVerfied;
        private bool _IsAdmin;
        private bool _IsUser;
        private DateTime _LastLogin;

        /// <summary>
        /// These captcha, device and SMS values are plain strings kept alongside the profile, and
        /// nothing here checks them against each other.
        /// </summary>
        private string _CaptchaKey;
        private string _CaptchaValue;
        private string _DeviceId;
        private string _SmsValue;
        private int _UserRanking;
        private int? _CityId;

        #endregion

        #region Properties
        public string MobileNumber { get { return _MobileNumber; } set { _MobileNumber = value; RaisePropertyChanged("MobileNumber"); } }
        public string Password { get { return _Password; } set { _Password = value; RaisePropertyChanged("Password"); } }
        public string DisplayName { get { return _DisplayName; } set { _DisplayName = value; RaisePropertyChanged("DisplayName"); } }
        public string Address { get { return _Address; } set { _Address = value; RaisePropertyChanged("Address"); } }
        public string Tell { get { return _Tell; } set { _Tell = value; RaisePropertyChanged("Tell"); } }
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; RaisePropertyChanged("CompanyName"); } }
        /// <summary>
        /// The notice name must match the property name exactly as spelled, or listeners bound to
        /// that property are not updated.
        /// </summary>
        public bool SmsIsVerfied { get { return _SmsIsVerfied; } set { _SmsIsVerfied = value; RaisePropertyChanged("SmsIsVerfied"); } }
        public bool IsAdmin { get { return _IsAdmin; } set { _IsAdmin = value; RaisePropertyChanged("IsAdmin"); } }
        public bool IsUser { get { return _IsUser; } set { _IsUser = value; RaisePropertyChanged("IsUser"); } }
        public DateTime LastLogin { get { return _LastLogin; } set { _LastLogin = value; RaisePropertyChanged("LastLogin"); } }
        public string CaptchaKey { get { return _CaptchaKey; } set { _CaptchaKey = value; RaisePropertyChanged("CaptchaKey"); } }
        public string CaptchaValue { get { return _CaptchaValue; } set { _CaptchaValue = value; RaisePropertyChanged("CaptchaValue"); } }
        public string DeviceId { get { return _DeviceId; } set { _DeviceId = value; RaisePropertyChanged("DeviceId"); } }
        public string SmsValue { get { return _SmsValue; } set { _SmsValue = value; RaisePropertyChanged("SmsValue"); } }
        public int UserRanking { get { return _UserRanking; } set { _UserRanking = value; RaisePropertyChanged("UserRanking"); } }
        /// <summary>
        /// Unlike the properties above, assigning Token raises no change notice.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Nullable, so null means no city is set, and the default is null rather than zero.
        /// </summary>
        public int? CityId { get { return _CityId; } set { _CityId = value; RaisePropertyChanged("CityId"); } }
        /// <summary>
        /// Null until assigned; replacing or editing the list raises no notice from this class.
        /// </summary>
        public List<SerialModel> Serials { get; set; }

        /// <summary>
        /// Same auto-property pattern as Token, so changing the status notifies nothing.
        /// </summary>
        public OnlineStatus OnlineStatus { get; set; }
        #endregion

        #region Motheds
        #endregion
    }
}
