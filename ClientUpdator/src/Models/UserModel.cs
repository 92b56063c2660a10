/*
 * Bindable user record covering contact and company details, credentials, verification and role
 * flags, last login, captcha and SMS fields, device id, ranking and city. Every backing-field
 * setter raises PropertyChanged under its own name, even for an unchanged value, while Token and
 * Serials are auto-properties and raise none.
 */
using System;
using System.Collections.Generic;

namespace ClientUpdator.Models
{
    /// <summary>
    /// Id and the notification helper come from ModelBase.
    /// </summary>
    public class UserModel : ModelBase
    {
        private string _MobileNumber;

        public string MobileNumber
        {
            get { return _MobileNumber; }
            set
            {
                _MobileNumber = value;
                RaisePropertyChanged("MobileNumber");
            }
        }
        private string _Password;

        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                RaisePropertyChanged("Password");
            }
        }
        private string _DisplayName;

        public string DisplayName
        {
            get { return _DisplayName;}
            set 
            { 
                _DisplayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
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
        private string _CompanyName;

        public string CompanyName
        {
            get { return _CompanyName; }
            set
            {
                _CompanyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }
        /// <summary>
        /// A stored flag; nothing here sets it from SmsValue.
        /// </summary>
        private bool _SmsIsVerfied;

        public bool SmsIsVerfied
        {
            get { return _SmsIsVerfied; }
            set
            {
                _SmsIsVerfied = value;
                RaisePropertyChanged("SmsIsVerfied");
            }
        }
        /// <summary>
        /// IsAdmin and IsUser are independent flags, so nothing here stops both or neither from
        /// being set.
        /// </summary>
        private bool _IsAdmin;

        public bool IsAdmin
        {
            get { return _IsAdmin; }
            set
            {
                _IsAdmin = value;
                RaisePropertyChanged("IsAdmin");
            }
        }
        private bool _IsUser;

        public bool IsUser
        {
            get { return _IsUser; }
            set
            {
                _IsUser = value;
                RaisePropertyChanged("IsUser");
            }
        }
        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _LastLogin;

        public DateTime LastLogin
        {
            get { return _LastLogin; }
            set
            {
                _LastLogin = value;
                RaisePropertyChanged("LastLogin");
            }
        }
        private string _CaptchaKey;

        public string CaptchaKey
        {
            get { return _CaptchaKey; }
            set
            {
                _CaptchaKey = value;
                RaisePropertyChanged("CaptchaKey");
            }
        }
        private string _CaptchaValue;

        public string CaptchaValue
        {
            get { return _CaptchaValue; }
            set
            {
                _CaptchaValue = value;
                RaisePropertyChanged("CaptchaValue");
            }
        }
        private string _DeviceId;
        public string DeviceId
        {
            get { return _DeviceId; }
            set
            {
                _DeviceId = value;
                RaisePropertyChanged("DeviceId");
            }
        }
        private string _SmsValue;

        public string SmsValue
        {
            get { return _SmsValue; }
            set
            {
                _SmsValue = value;
                RaisePropertyChanged("SmsValue");
            }
        }
        private int _UserRanking;

        public int UserRanking
        {
            get { return _UserRanking; }
            set
            {
                _UserRanking = value;
                RaisePropertyChanged("UserRanking");
            }
        }

        public string Token { get; set; }
        /// <summary>
        /// Nullable, so a missing city is null and distinct from an id of 0.
        /// </summary>
        private int? _CityId;

        public int? CityId
        {
            get { return _CityId; }
            set 
            { 
                _CityId = value;
                RaisePropertyChanged("CityId");
            }
        }

        /// <summary>
        /// Not initialised, so it is null until assigned. Each serial carries its own UserSerial
        /// link, and this list does not update those links.
        /// </summary>
        public List<SerialModel> Serials { get; set; }
    }

}
