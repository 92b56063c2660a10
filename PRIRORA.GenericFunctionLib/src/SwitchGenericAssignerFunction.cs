using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function for a switch (soft or hard)
    /// </summary>
    public class SwitchGenericAssignerFunction : GenericAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchGenericAssignerFunction");


        [UsedImplicitly]
        public class LedValue
        {
            public LedStatus LedStatus { get; }
            public LedColourType MainColour { get; }
            public LedColourType AltColour { get; }

            public LedValue(LedStatus ledStatus, LedColourType mainColour = LedColourType.Auto, LedColourType altColour = LedColourType.Auto)
            {
                LedStatus = ledStatus;
                MainColour = mainColour;
                AltColour = altColour;
            }
        }


        protected static readonly LedValue s_defaultOnLedValue = new LedValue(LedStatus.On);
        protected static readonly LedValue s_defaultOffLedValue = new LedValue(LedStatus.Off);
        protected static readonly LedValue s_defaultOnDueToGroupValue = new LedValue(LedStatus.NoChange);

        private LedValue m_onLedValue;
        private LedValue m_offLedValue;
        private LedValue m_onDueToGroupLedValue;

        public static LedValue DefaultOnLedValue => s_defaultOnLedValue;
        public static LedValue DefaultOffLedValue => s_defaultOffLedValue;
        public static LedValue DefaultOnDueToGroupLedValue => s_defaultOnDueToGroupValue;

        public SwitchGenericAssignerFunction(FunctionId functionId, [NotNull, ItemCanBeNull] IReadOnlyList<string> legends, [NotNull] GenericFunction genFunc)
            : base(functionId, DisplayAs.Switch, legends, genFunc
#if UNITY
                , DisplayUnits.NoUnits
#endif
                )
        {
            m_onLedValue = s_defaultOnLedValue;
            m_offLedValue = s_defaultOffLedValue;
            m_onDueToGroupLedValue = s_defaultOnDueToGroupValue;
        }


        public SwitchGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, [NotNull, ItemCanBeNull] IReadOnlyList<string> legends, [NotNull] GenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }


        public void SetLedStates(LedValue onLedValue = null, LedValue offLedValue = null, LedValue onDueToGroupLedValue = null)
        {
            PriroraAssert.Assert(onLedValue == null || onLedValue.LedStatus != LedStatus.NoChange, "SwitchGenericAssignerFunction.SetLedStates passed invalid onLedValue");
            PriroraAssert.Assert(offLedValue == null || offLedValue.LedStatus != LedStatus.NoChange, "SwitchGenericAssignerFunction.SetLedStates passed invalid offLedValue");
            if (onLedValue != null) m_onLedValue = onLedValue;
            if (offLedValue != null) m_offLedValue = offLedValue;
            if (onDueToGroupLedValue != null) m_onDueToGroupLedValue = onDueToGroupLedValue;

            CallUpdateDisplay();
        }



        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "processing an input {0} current is {1}, {2}", linkedRawInputVal, currentDisplayValue, currentUngroupedValue);
            ignoreAction = false;
            var u = currentUngroupedValue as BoolValueEventArgs;
            PriroraAssert.Assert(u != null, "SwitchGenericAssignerFunction.AssignerAction: currentUngroupedValue is invalid type");
            bool newVal;
            if (linkedRawInputVal is SwitchValueEventArgs swa)
            {
                if (swa.SwitchValue == SwitchEventType.Flip)
                {
                    if (u.BoolValue) newVal = false;
                    else newVal = true;
                }
                else
                {
                    if (swa.SwitchValue == SwitchEventType.On)
                    {
                        newVal = true;
                    } 
                    else if (swa.SwitchValue == SwitchEventType.Off)
                    {
                        newVal = false;
                    }
                    else
                    {
                        newVal = false;
                        ignoreAction = true;
                    }
                }
            }
            else
            {
                if (linkedRawInputVal is BoolValueEventArgs b)
                    newVal = b.BoolValue;
                else
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SwitchGenericAssignerFunction {0} passed value of type {1}", Name, linkedRawInputVal.GetType());
                    ignoreAction = true;
                    newVal = false;
                }
            }
            return BoolValueEventArgs.GetBoolValueEventArgs(newVal);
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            var dV = (currentDisplayVal as BoolValueEventArgs).BoolValue;
            var uGV = (currentUngroupedVal as BoolValueEventArgs).BoolValue;

            LedValue currentLedValue;

            // If the current display value is false, then turn the LED off immediately, whatever the current ungrouped value is
            if (!dV)
            {
                currentLedValue = m_offLedValue;
            }
            // If the state of the switch is on, but our ungrouped value is still off, then we must mean to turn it on because something else updated the display.
            // So send the user defined "onDueToGroup" value
            // Unless there is no defined default onDueToGroup value, in which case show it as on anyway.
            else if (!uGV)
            {
                currentLedValue = (m_onDueToGroupLedValue.LedStatus != LedStatus.NoChange) ? m_onDueToGroupLedValue : m_onLedValue;
            }
            // Otherwise, it's on and we've just turned it on, so use the "on" value
            else
            {
                currentLedValue = m_onLedValue;
            }

            return LedValueEventArgs.Create(currentLedValue.LedStatus, currentLedValue.MainColour, currentLedValue.AltColour);
        }

        protected override ValueEventArgs GetLinkedInputValue(
            // ReSharper disable once UnusedParameter.Local
            ValueEventArgs inputFunctionPreviousDisplayValue, 
            // ReSharper disable once UnusedParameter.Local
            ValueEventArgs inputFunctionNewDisplayValue, 
            ValueEventArgs inputFunctionNewUngroupedValue,
        
            // The hardware switch (physical switch) must send the values as SwitchOn and SwitchOff, while the framework
            // does not handle properly a variable bool value event args.
            // So here we must send the value out as a switch event args, while we still may receive the value as a bool event args or a custom switch event args from rule
            ValueEventArgs rawInputValue)
        {
            bool value;
            if (rawInputValue is SwitchValueEventArgs swa && (swa == SwitchValueEventArgs.On || swa == SwitchValueEventArgs.Off))
            {
                value = swa == SwitchValueEventArgs.On;
            }
            else
            {
                var swb = inputFunctionNewUngroupedValue as BoolValueEventArgs ?? throw new ArgumentOutOfRangeException(nameof(inputFunctionNewUngroupedValue), "not a BoolValueEventArgs");
                value = swb.BoolValue;
            }
            return value ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
        }
    }
}
