/*
 * Handles enum-valued DAW controls shown on an LED ring. Control input of the matching enum type
 * is sent to the DAW as an enum value. Enum values coming from the DAW are shown on the displays.
 * The default value comes from an optional constructor argument, and the optional list of valid
 * entries travels to the displays in the prepare data.
 */
using System;
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    public class EnumDawAssignerFunction<TEnum> : DawAssignerFunction
        where TEnum : struct, IConvertible
    {
        private readonly TEnum[] m_validEntries;
        /// <summary>
        /// Stays default(TEnum), the enum's zero value, when no default is passed to the
        /// constructor.
        /// </summary>
        private readonly TEnum m_defaultEnumValue;

        public EnumDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw,
                                       TEnum[] validEnumEntries = null, TEnum? defaultValue = null, OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
                                       IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, DisplayAs.LedRing, dawControlMessage, sendsToDaw, receivesFromDaw, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            // May be null. It is passed on unchanged at each prepare collation.
            m_validEntries = validEnumEntries;
            if (defaultValue != null)
            {
                m_defaultEnumValue = defaultValue.Value;
            }
        }

        protected override ValueEventArgs GetDefaultValue()
        {
            return EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(m_defaultEnumValue);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Only event args of the same TEnum are forwarded. Other input is dropped without
            // logging.
            if (e is EnumValueEventArgs<TEnum> enumValue)
            {
                SendToDaw(new EnumDawControlValue<TEnum>(enumValue.EnumValue));
            }
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            // The DAW value must carry the same TEnum as this function, otherwise it is logged as
            // unsupported.
            if (valueToProcess is EnumDawControlValue<TEnum> enumDawValue)
            {
                SendToDisplays(EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(enumDawValue.Value));
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "EnumDawAssignerFunction {0} received DAW input {1} for message {2}", Id, valueToProcess, dawControlMessage);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "EnumDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.", valueToProcess.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            // Creates fresh enum prepare data when none of this exact generic type exists. The
            // valid entries are written again on every collation.
            if (!(PrepareData is EnumPrepareEventArgs<TEnum> enumPrepareData))
            {
                enumPrepareData = new EnumPrepareEventArgs<TEnum>();
                PrepareData = enumPrepareData;
            }

            enumPrepareData.ValidEnumEntries = m_validEntries;
            base.CollatePrepareData();
        }
    }
}
