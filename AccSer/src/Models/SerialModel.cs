/*
 * Describes one serial number with its use state, expiry, owning user, agent, type and group, plus
 * captcha fields carried with it. Two setters keep derived fields in step: assigning UserSerial
 * sets HasUser, and assigning SerialDetails sets UsedCount. Most properties call
 * RaisePropertyChanged with their own name on every set, even when unchanged. LinkSerialGroupId,
 * SerialGroup, IsExpired, PackId and OnlineStatus are plain auto-properties without notification.
 */
using System;
using System.Collections.Generic;

namespace AccSer.Models
{
    public class SerialModel : ModelBase
    {
        private string _SerialNumber;

        public string SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; RaisePropertyChanged("SerialNumber"); }
        }

        private bool _HasUsed;

        public bool HasUsed
        {
            get { return _HasUsed; }
            set { _HasUsed = value; RaisePropertyChanged("HasUsed"); }
        }

        private DateTime? _ExpireDate;

        public DateTime? ExpireDate
        {
            get { return _ExpireDate; }
            set { _ExpireDate = value; RaisePropertyChanged("ExpireDate"); }
        }

        private int _SessionCount;

        public int SessionCount
        {
            get { return _SessionCount; }
            set { _SessionCount = value; RaisePropertyChanged("SessionCount"); }
        }

        private int _LinkUserId;

        public int LinkUserId
        {
            get { return _LinkUserId; }
            set { _LinkUserId = value; RaisePropertyChanged("LinkUserId"); }
        }

        private UserModel _UserSerial;

        public UserModel UserSerial
        {
            get { return _UserSerial; }
            set
            {
                _UserSerial = value; RaisePropertyChanged("UserSerial");
                // HasUser follows this property: null gives false and any user gives true, with
                // the HasUser notification firing after the UserSerial one. Setting HasUser
                // directly afterwards can make the two disagree.
                if (value == null)
                    HasUser = false;
                else
                    HasUser = true;
            }
        }

        /// <summary>
        /// Unlike LinkSerialTypeId, the agent link is nullable, so a null agent id is allowed.
        /// </summary>
        private int? _LinkAgentId;

        public int? LinkAgentId
        {
            get { return _LinkAgentId; }
            set { _LinkAgentId = value; RaisePropertyChanged("LinkAgentId"); }
        }

        private AgentModel _Agent;

        public AgentModel Agent
        {
            get { return _Agent; }
            set { _Agent = value; RaisePropertyChanged("Agent"); }
        }

        private int _LinkSerialTypeId;

        public int LinkSerialTypeId
        {
            get { return _LinkSerialTypeId; }
            set { _LinkSerialTypeId = value; RaisePropertyChanged("LinkSerialTypeId"); }
        }

        private SerialTypeModel _SerialType;

        public SerialTypeModel SerialType
        {
            get { return _SerialType; }
            set { _SerialType = value; RaisePropertyChanged("SerialType"); }
        }

        private int _UsedCount;

        public int UsedCount
        {
            get { return _UsedCount; }
            set { _UsedCount = value; RaisePropertyChanged("UsedCount"); }
        }

        private bool _HasUser;

        /// <summary>
        /// Also written by the UserSerial setter; direct assignment is allowed as well.
        /// </summary>
        public bool HasUser
        {
            get { return _HasUser; }
            set { _HasUser = value; RaisePropertyChanged("HasUser"); }
        }

        /// <summary>
        /// The group's key and object are independent auto-properties; nothing here keeps them
        /// consistent or notifies on change.
        /// </summary>
        public int? LinkSerialGroupId { get; set; }

        public SerialGroupModel SerialGroup { get; set; }

        private List<SerialDetailModel> _SerialDetails;

        public List<SerialDetailModel> SerialDetails
        {
            get { return _SerialDetails; }
            set { _SerialDetails = value; RaisePropertyChanged("SerialDetails"); 
                // UsedCount becomes the list's length at assignment, or 0 for null; with three
                // detail records it is 3, whatever their content. Adding to the same list later
                // leaves UsedCount unchanged until the property is assigned again.
                if (value == null)
                    UsedCount = 0;
                else
                    UsedCount = value.Count;
            }
        }

        private int _MonthLength;

        public int MonthLength
        {
            get { return _MonthLength; }
            set { _MonthLength = value; RaisePropertyChanged("MonthLength"); }
        }

        private string _CaptchaKey;

        public string CaptchaKey
        {
            get { return _CaptchaKey; }
            set { _CaptchaKey = value; RaisePropertyChanged("CaptchaKey"); }
        }

        private string _CaptchaValue;

        public string CaptchaValue
        {
            get { return _CaptchaValue; }
            set { _CaptchaValue = value; RaisePropertyChanged("CaptchaValue"); }
        }

        /// <summary>
        /// Stored as given, not computed from ExpireDate.
        /// </summary>
        public bool IsExpired { get; set; }

        public string PackId { get; set; }

        public OnlineStatus OnlineStatus { get; set; }
    }
}
