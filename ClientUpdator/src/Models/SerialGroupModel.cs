/*
 * Bindable record for a batch of serials, holding counts, a term length, and type and agent links.
 * Setting Serials recomputes UsedSrialCount from the list, so the used count follows whichever
 * list was last assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClientUpdator.Models
{
    public class SerialGroupModel : ModelBase
    {
        private string _Description;

        public string Description
        {
            get { return _Description; }
            set 
            { 
                _Description = value;
                RaisePropertyChanged("Description");
            }
        }
        private string _Number;

        public string Number
        {
            get { return _Number; }
            set
            {
                _Number = value;
                RaisePropertyChanged("Number");
            }
        }
        /// <summary>
        /// A stored value that is not derived from Serials, so it can differ from Serials.Count.
        /// </summary>
        private int _SerialCount;

        public int SerialCount
        {
            get { return _SerialCount; }
            set
            {
                _SerialCount = value;
                RaisePropertyChanged("SerialCount");
            }
        }
        /// <summary>
        /// Set by the Serials setter as well as directly. A later direct set overrides the derived
        /// value until Serials is assigned again.
        /// </summary>
        private int _UsedSrialCount;

        public int UsedSrialCount
        {
            get { return _UsedSrialCount; }
            set
            {
                _UsedSrialCount = value;
                RaisePropertyChanged("UsedSrialCount");
            }
        }
        /// <summary>
        /// SerialTypeModel.DefaultMonthLength is not copied in here automatically.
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
        /// <summary>
        /// SerialType and LinkSerialTypeId are set independently, so nothing here keeps them in
        /// agreement.
        /// </summary>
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
        private int _LinkAgentId;

        public int LinkAgentId
        {
            get { return _LinkAgentId; }
            set
            {
                _LinkAgentId = value;
                RaisePropertyChanged("LinkAgentId");
            }
        }
        private DateTime _CreateDate;

        public DateTime CreateDate
        {
            get { return _CreateDate; }
            set
            {
                _CreateDate = value;
                RaisePropertyChanged("CreateDate");
            }
        }
        private List<SerialModel> _Serials;

        public List<SerialModel> Serials
        {
            get { return _Serials; }
            set 
            { 
                _Serials = value;
                RaisePropertyChanged("Serials");
                // A null list leaves UsedSrialCount unchanged rather than setting it to zero. For
                // example, three serials with HasUsed true, false, true give 2. Changing HasUsed
                // on an item, or adding to the same list, is not reflected until Serials is
                // reassigned, and a null element throws.
                if (value != null) 
                { 
                   UsedSrialCount = value.Count(x=>x.HasUsed);
                } 
            }
        }


    }
}
