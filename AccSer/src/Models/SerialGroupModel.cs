/*
 * Describes a batch of serials tied to a serial type and an agent, holding the batch's serials and
 * counts about them. Assigning Serials recomputes UsedSrialCount from the list, while SerialCount,
 * MonthLength and the link ids are stored as given. Every setter calls RaisePropertyChanged with
 * its own property name, even when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AccSer.Models
{
    public class SerialGroupModel: ModelBase
    {
        private string _Description;

        public string Description
        {
            get { return _Description; }
            set { _Description = value; RaisePropertyChanged("Description"); }
        }

        private string _Number;

        public string Number
        {
            get { return _Number; }
            set { _Number = value; RaisePropertyChanged("Number"); }
        }


        /// <summary>
        /// Stored as assigned and not derived from Serials, so it can differ from Serials.Count.
        /// </summary>
        private int _SerialCount;

        public int SerialCount
        {
            get { return _SerialCount; }
            set { _SerialCount = value; RaisePropertyChanged("SerialCount"); }
        }

        /// <summary>
        /// Set directly or as a side effect of assigning Serials.
        /// </summary>
        private int _UsedSrialCount;

        public int UsedSrialCount
        {
            get { return _UsedSrialCount; }
            set { _UsedSrialCount = value; RaisePropertyChanged("UsedSrialCount"); }
        }


        private int _MonthLength;

        public int MonthLength
        {
            get { return _MonthLength; }
            set { _MonthLength = value; RaisePropertyChanged("MonthLength"); }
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

        private int _LinkAgentId;

        public int LinkAgentId
        {
            get { return _LinkAgentId; }
            set { _LinkAgentId = value; RaisePropertyChanged("LinkAgentId"); }
        }

        private DateTime _CreateDate;

        public DateTime CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; RaisePropertyChanged("CreateDate"); }
        }

        private List<SerialModel> _Serials;

        public List<SerialModel> Serials
        {
            get { return _Serials; }
            set { 
                _Serials = value; 
                RaisePropertyChanged("Serials");
                // A null list leaves UsedSrialCount at its previous value rather than resetting
                // it. If two of three serials have HasUsed true, it becomes 2. The count is taken
                // once, after the Serials notification, so later edits to the same list do not
                // update it.
                if (value!=null)
                {
                    UsedSrialCount = value.Count(x => x.HasUsed);
                }
            
            }
        }

    }
}
