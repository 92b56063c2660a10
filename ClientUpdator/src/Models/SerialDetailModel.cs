/*
 * Bindable record of one device's use of a serial: a unique device id, an optional last-used time,
 * and the serial given both as an id and as an object. Every setter notifies unconditionally, and
 * LinkSerialId and Serial are set independently of each other.
 */
using System;

namespace ClientUpdator.Models
{
    public class SerialDetailModel : ModelBase
    {
        private string _UniqueDeviceId;

        public string UniqueDeviceId
        {
            get { return _UniqueDeviceId; }
            set
            {
                _UniqueDeviceId = value;
                RaisePropertyChanged("UniqueDeviceId");
            }
        }
        private DateTime? _LastUsed;

        public DateTime? LastUsed
        {
            get { return _LastUsed; }
            set
            {
                _LastUsed = value;
                RaisePropertyChanged("LastUsed");
            }
        }
        private int _LinkSerialId;

        public int LinkSerialId
        {
            get { return _LinkSerialId; }
            set
            {
                _LinkSerialId = value;
                RaisePropertyChanged("LinkSerialId");
            }
        }
        /// <summary>
        /// SerialModel.SerialDetails counts lists of these records into its UsedCount.
        /// </summary>
        private SerialModel _Serial;

        public SerialModel Serial
        {
            get { return _Serial; }
            set
            {
                _Serial = value;
                RaisePropertyChanged("Serial");
            }
        }

    }
}
