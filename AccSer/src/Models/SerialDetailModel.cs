/*
 * Records one device's use of a serial: the device identifier, an optional last-used time, and the
 * serial both by key and as an object.
 */
using System;

namespace AccSer.Models
{
    public class SerialDetailModel: ModelBase
    {
        private string _UniqueDeviceId;

        public string UniqueDeviceId
        {
            get { return _UniqueDeviceId; }
            set { _UniqueDeviceId = value; RaisePropertyChanged("UniqueDeviceId"); }
        }
        private DateTime? _LastUsed;

        public DateTime? LastUsed
        {
            get { return _LastUsed; }
            set { _LastUsed = value; RaisePropertyChanged("LastUsed"); }
        }

        /// <summary>
        /// LinkSerialId and Serial are set independently, and neither setter updates the other, so
        /// callers must keep them consistent.
        /// </summary>
        private int _LinkSerialId;

        public int LinkSerialId
        {
            get { return _LinkSerialId; }
            set { _LinkSerialId = value; RaisePropertyChanged("LinkSerialId"); }
        }

        private SerialModel _Serial;

        public SerialModel Serial
        {
            get { return _Serial; }
            set { _Serial = value; RaisePropertyChanged("Serial"); }
        }

    }
}
