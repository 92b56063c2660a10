/*
 * Carries values of one enum type between the control surface and the DAW. Input wraps surface
 * enum args into an enum DAW value and sends it, and ProcessDawInput unwraps DAW enum values back
 * into display args. CollatePrepareData publishes the permitted enum entries to the display side.
 * The default display value is the constructor's defaultValue, or default(TEnum) when none is
 * given.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    public class EnumDawAssignerFunction<TEnum> : DawAssignerFunction where TEnum : struct, IConvertible
    {
        public EnumDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage, bool sendsToDaw,
            bool receivesFromDaw, TEnum[] validEnumEntries = null, TEnum? defaultValue = null,
            OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null, IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, DisplayAs.Enum, dawControlMessage, sendsToDaw, receivesFromDaw, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            m_validEntries = validEnumEntries;
            // With no defaultValue the field keeps default(TEnum), the enum value whose underlying
            // number is zero, even if no member is declared with that value.
            if (defaultValue != null)
            {
                m_defaultEnumValue = defaultValue.Value;
            }
        }

        protected override ValueEventArgs GetDefaultValue()
        {
            return new EnumValueEventArgs<TEnum>(m_defaultEnumValue);
        }

        protected override void Input(ValueEventArgs e)
        {
            EnumValueEventArgs<TEnum> typedArgs = e as EnumValueEventArgs<TEnum>;
            // Args of any other type are dropped silently here, while ProcessDawInput traces an
            // error for a wrong type.
            if (typedArgs != null)
            {
                SendToDaw(new EnumDawControlValue<TEnum>(typedArgs.EnumValue));
            }
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            var enumDawControlValue = valueToProcess as EnumDawControlValue<TEnum>;
            if (enumDawControlValue != null)
            {
                SendToDisplays(new EnumValueEventArgs<TEnum>(enumDawControlValue.Value));
                s_trace.TraceEvent(TraceEventType.Verbose,
                    "EnumDawAssignerFunction {0} received DAW input {1} for message {2}", Id, valueToProcess, dawControlMessage);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "EnumDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.", valueToProcess.GetType());
            }
        }

        protected override void CollatePrepareData()
        {
            // An existing PrepareData of the right type is reused and updated in place, and
            // anything else is replaced with a fresh enum prepare object.
            EnumPrepareEventArgs<TEnum> typedData = PrepareData as EnumPrepareEventArgs<TEnum>;
            if (typedData == null)
            {
                typedData = new EnumPrepareEventArgs<TEnum>();
                PrepareData = typedData;
            }
            // A null m_validEntries is passed through as null. The field is filled before the base
            // call so that the base sees complete data.
            typedData.ValidEnumEntries = m_validEntries;
            base.CollatePrepareData();
        }

        private readonly TEnum[] m_validEntries;
        private readonly TEnum m_defaultEnumValue;
    }
}
