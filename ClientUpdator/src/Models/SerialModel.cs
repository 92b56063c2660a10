/*
 * Bindable record for one serial: its number, used flag, expiry, owner, agent, type and group
 * links, and its per-device usage records. Two setters derive other values. Assigning UserSerial
 * sets HasUser to whether a user is present, and assigning SerialDetails sets UsedCount to the
 * list's length, or 0 for null. The captcha fields and IsExpired are carried alongside with no
 * logic here.
 */
using System;
using System.Collections.Generic;

namespace ClientUpdator.Models
{
    public class SerialModel : ModelBase
    {
        private string _SerialNumber;
        public string SerialNumber
        {
            get { return _SerialNumber; }
            set
            {
                _SerialNumber = value;
                RaisePropertyChanged("SerialNumber");
            }
        }
        /// <summary>
        /// A stored flag that is independent of SerialDetails and UsedCount. SerialGroupModel
        /// counts its used serials by this flag.
        /// </summary>
        private bool _HasUsed = false;

        public bool HasUsed
        {
            get { return _HasUsed; }
            set
            {
                _HasUsed = value;
                RaisePropertyChanged("HasUsed");
            }
        }
        private DateTime? _ExpireDate;

        public DateTime? ExpireDate
        {
            get { return _ExpireDate; }
            set
            {
                _ExpireDate = value;
                RaisePropertyChanged("ExpireDate");
            }
        }
        private int _SessionCount;

        public int SessionCount
        {
            get { return _SessionCount; }
            set
            {
                _SessionCount = value;
                RaisePropertyChanged("SessionCount");
            }
        }

        /// <summary>
        /// The UserSerial setter does not touch this id; the id and the object are kept separately.
        /// </summary>
        private int _LinkUserId;

        public int LinkUserId
        {
            get { return _LinkUserId; }
            set
            {
                _LinkUserId = value;
                RaisePropertyChanged("LinkUserId");
            }
        }
        private UserModel _UserSerial;

        public UserModel UserSerial
        {
            get { return _UserSerial; }
            set 
            { 
                _UserSerial = value;
                RaisePropertyChanged("UserSerial");
                // HasUser reflects only the latest assignment. Setting HasUser directly afterwards
                // can make it disagree with UserSerial.
                if (value == null) 
                {
                    HasUser = false;
                } 
                else 
                {
                    HasUser = true;
                }
            }
        }
        /// <summary>
        /// Nullable, unlike SerialGroupModel.LinkAgentId, so null is allowed here.
        /// </summary>
        private int? _LinkAgentId;

        public int? LinkAgentId
        {
            get { return _LinkAgentId; }
            set
            {
                _LinkAgentId = value;
                RaisePropertyChanged("LinkAgentId");
            }
        }
        private AgentModel _Agent;

        public AgentModel Agent
        {
            get { return _Agent; }
            set
            {
                _Agent = value;
                RaisePropertyChanged("Agent");
            }
        }
        private int _LinkSerialTypeId;

        public int LinkSerialTypeId
        {
            get { return _LinkSerialTypeId; }
            set
            {
                _LinkSerialTypeId = value;
                RaisePropertyChanged("LinkSerialTypeId");
            }
        }

        private SerialTypeModel _SerialType;

        public SerialTypeModel SerialType
        {
            get { return _SerialType; }
            set
            {
                _SerialType = value;
                RaisePropertyChanged("SerialType");
            }
        }
        private int _UsedCount;

        public int UsedCount
        {
            get { return _UsedCount; }
            set
            {
                _UsedCount = value;
                RaisePropertyChanged("UsedCount");
            }
        }
        private bool _HasUser;

        public bool HasUser
        {
            get { return _HasUser; }
            set
            {
                _HasUser = value;
                RaisePropertyChanged("HasUser");
            }
        }
        /// <summary>
        /// Plain auto-properties, so changes to the group link raise no notification.
        /// </summary>
        public int? LinkSerialGroupId { get; set; }
        public SerialGroupModel SerialGroup { get; set; }

        private List<SerialDetailModel> _SerialDetails;

        public List<SerialDetailModel> SerialDetails
        {
            get { return _SerialDetails; }
            set
            {
                _SerialDetails = value;
                RaisePropertyChanged("SerialDetails");
                // UsedCount is a snapshot. A list of 3 details gives 3, and adding a fourth to the
                // same list leaves it at 3 until SerialDetails is reassigned.
                if (value == null)
                {
                    UsedCount = 0;
                }
                else 
                { 
                    UsedCount = value.Count;
                }
            }
        }

        /// <summary>
        /// Independent of SerialGroup.MonthLength and SerialType.DefaultMonthLength; nothing here
        /// copies either value in.
        /// </summary>
        private int _MonthLength;

        public int MonthLength
        {
            get { return _MonthLength; }
            set
            {
                _MonthLength = value;
                RaisePropertyChanged("MonthLength");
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
        /// <summary>
        /// A stored flag only; nothing here compares ExpireDate with the current time.
        /// </summary>
        public bool IsExpired { get; set; }
    }

}
