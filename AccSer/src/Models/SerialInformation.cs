/*
 * Holds the details of one issued serial: package, limits on persons, users, computers and Sanad,
 * expiry, company contact data and activation state. The constructor gives each instance a fresh
 * GUID string and an empty ComputerActivated list. The change-notifying properties skip
 * notification when the assigned value equals the current one. GUID, the dates, SenderDeviceId,
 * ComputerActivated, NumberOfComputerActivated, ReSellerId and SearchType are plain
 * auto-properties. ToString flattens the numeric package limits into one key:value string.
 */
using System;
using System.Collections.Generic;

namespace AccSer.Models
{
    public class SerialInformation: ModelBase
    {
        /// <summary>
        /// Starting with an empty list lets callers add to ComputerActivated without a null check,
        /// and GUID differs per instance because Guid.NewGuid is called for each one.
        /// </summary>
        public SerialInformation()
        {
            ComputerActivated = new List<string>();
            GUID = Guid.NewGuid().ToString();
        }
        public string GUID { get; set; }

        /// <summary>
        /// RegisterDate and ExpireDate are nullable and not linked to ExpireMonthLengt; nothing
        /// here derives one from the other.
        /// </summary>
        public DateTime? RegisterDate { get; set; }

        public DateTime? ExpireDate { get; set; }

        public string SenderDeviceId { get; set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                // Equal values return early, so no notification fires for a no-op assignment.
                // String comparison here is by value, and two nulls count as equal.
                if (value == _title)
                    return;
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        private int _packageId;
        public int PackageId
        {
            get { return _packageId; }
            set
            {
                if (value == _packageId)
                    return;
                _packageId = value;
                RaisePropertyChanged("PackageId");
            }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (value == _serialNumber)
                    return;
                _serialNumber = value;
                RaisePropertyChanged("SerialNumber");
            }
        }

        private bool _isExported;
        public bool IsExported
        {
            get { return _isExported; }
            set
            {
                if (value == _isExported)
                    return;
                _isExported = value;
                RaisePropertyChanged("IsExported");
            }
        }

        private bool _isActivated;
        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                if (value == _isActivated)
                    return;
                _isActivated = value;
                RaisePropertyChanged("IsActivated");
            }
        }

        private int _numberOfComputer;
        public int NumberOfComputer
        {
            get { return _numberOfComputer; }
            set
            {
                if (value == _numberOfComputer)
                    return;
                _numberOfComputer = value;
                RaisePropertyChanged("NumberOfComputer");
            }
        }


        private int _numberOfPerson;
        public int NumberOfPerson
        {
            get { return _numberOfPerson; }
            set
            {
                if (value == _numberOfPerson)
                    return;
                _numberOfPerson = value;
                RaisePropertyChanged("NumberOfPerson");
            }
        }


        private int _numberOfUsers;
        public int NumberOfUsers
        {
            get { return _numberOfUsers; }
            set
            {
                if (value == _numberOfUsers)
                    return;
                _numberOfUsers = value;
                RaisePropertyChanged("NumberOfUsers");
            }
        }

        private int _numberOfSanad;
        public int NumberOfSanad
        {
            get { return _numberOfSanad; }
            set
            {
                if (value == _numberOfSanad)
                    return;
                _numberOfSanad = value;
                RaisePropertyChanged("NumberOfSanad");
            }
        }


        /// <summary>
        /// ToString reports this value under the Month key.
        /// </summary>
        private int _expireMonthLengt;
        public int ExpireMonthLengt
        {
            get { return _expireMonthLengt; }
            set
            {
                if (value == _expireMonthLengt)
                    return;
                _expireMonthLengt = value;
                RaisePropertyChanged("ExpireMonthLengt");
            }
        }

        private string _serialTypeString;
        public string SerialTypeString
        {
            get { return _serialTypeString; }
            set
            {
                if (value == _serialTypeString)
                    return;
                _serialTypeString = value;
                RaisePropertyChanged("SerialTypeString");
            }
        }


        /// <summary>
        /// An unguarded auto-property with no notification; assigning a new list can also set it to
        /// null, undoing the constructor's empty list.
        /// </summary>
        public List<string> ComputerActivated { get; set; }

        /// <summary>
        /// Not computed from ComputerActivated; it holds whatever is assigned, so it can differ
        /// from ComputerActivated.Count.
        /// </summary>
        public int NumberOfComputerActivated { get; set; }

        private string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                if (value == _companyName)
                    return;
                _companyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }


        private string _companyAddress;
        public string CompanyAddress
        {
            get { return _companyAddress; }
            set
            {
                if (value == _companyAddress)
                    return;
                _companyAddress = value;
                RaisePropertyChanged("CompanyAddress");
            }
        }


        private string _companyEmail;
        public string CompanyEmail
        {
            get { return _companyEmail; }
            set
            {
                if (value == _companyEmail)
                    return;
                _companyEmail = value;
                RaisePropertyChanged("CompanyEmail");
            }
        }

        private string _companyTell;
        public string CompanyTell
        {
            get { return _companyTell; }
            set
            {
                if (value == _companyTell)
                    return;
                _companyTell = value;
                RaisePropertyChanged("CompanyTell");
            }
        }
        /// <summary>
        /// An int code, separate from the SerialTypeString text above; setting one does not change
        /// the other.
        /// </summary>
        private int _serialType;
        public int SerialType
        {
            get { return _serialType; }
            set
            {
                if (value == _serialType)
                    return;
                _serialType = value;
                RaisePropertyChanged("SerialType");
            }
        }

        public int ReSellerId { get; set; }

        public string SearchType { get; set; }

        /// <summary>
        /// Builds key:value pairs joined by underscores in a fixed order, ending with a fixed Pass
        /// segment. For PackageId 5, NumberOfPerson 2, NumberOfUsers 3, NumberOfSanad 100,
        /// ExpireMonthLengt 12 and SerialType 1, it begins
        /// PackageId:5_Person:2_Users:3_Sanad:100_Month:12_SerialType:1_Pass:. Company data, dates,
        /// GUID and NumberOfComputer are left out, so two instances that differ only in those
        /// produce the same string.
        /// </summary>
        public override string ToString()
        {
            return "PackageId:" + PackageId.ToString() +
                "_Person:" + NumberOfPerson.ToString() +
                "_Users:" + NumberOfUsers.ToString() +
                "_Sanad:" + NumberOfSanad.ToString() +
                "_Month:" + ExpireMonthLengt.ToString() +
                "_SerialType:" + SerialType.ToString() +
                "_Pass:PASSWORD_PLACEHOLDER";
        }
    }
}
