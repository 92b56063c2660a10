using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    ///     Adaptor class that presents an enum control to Surface as a real control, with help functions.
    /// </summary>
    /// <typeparam name="TEnum">The type of enum to adapt</typeparam>
    public class EnumToReal<TEnum> where TEnum : struct
    {
        /// <summary>
        /// Placeholder legend the real function shows until the first enum value arrives.
        /// </summary>
        private static readonly string[] s_defaultLegends = {
            "----"
        };
        /// <summary>
        /// Null means no padding. When set, a list of valid entries shorter than this is padded up
        /// to this many steps.
        /// </summary>
        private readonly Nullable<int> m_minNumSteps;
        /// <summary>
        /// Fraction of full control travel that one step should take. Null means the whole range
        /// maps over the full travel. The constructor replaces values of zero or less with null.
        /// </summary>
        private readonly Nullable<double> m_travelFractionPerStep;
        private readonly EnumControl<TEnum> m_enumControl;
        private readonly EnumRealFunction<TEnum> m_realFunction;
        /// <summary>
        /// This list is always replaced as a whole, never changed in place. Readers take the
        /// reference under m_valueRangeLock, so they see either the old list or the new one.
        /// </summary>
        private IReadOnlyList<TEnum> m_validEnumValues;
        private const double MinRealValue = 0.0;

        /// <summary>
        /// Always at least 1, so the real range never collapses to a single point. See
        /// CalculateRealValueRange.
        /// </summary>
        private double m_maxRealValue;

        /// <summary>
        /// The last enum sent for a real input. While a fader moves within one step, every input
        /// rounds to the same entry, and this stops it being sent again each time.
        /// </summary>
        private TEnum? m_cachedSendValue;
        
        /// <summary>
        /// The <see cref="AssignerFunction"/> to assign to surface.
        /// </summary>
        public AssignerFunction RealAssignerFunction => m_realFunction;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="enumFunctionName">Target enum function name</param>
        /// <param name="enumFunctionRegularity">Target enum function regularity</param>
        /// <param name="enumFunctionRegular">Target enum function regular index</param>
        /// <param name="enumFunctionIndex">Target enum function index</param>
        /// <param name="realFunctionName">Name of function to create that presents the target function as Real control/dispay</param>
        /// <param name="minNumSteps">Optional restriction that fewer than this many steps is sent to surface</param>
        /// <param name="travelFractionPerStep">Optional restriction of the travel fraction to make use of (between 0 and 1).</param>
        public EnumToReal(string enumFunctionName, AssignerRegularity enumFunctionRegularity, int enumFunctionRegular, int enumFunctionIndex, 
                        string realFunctionName, Nullable<int> minNumSteps = null, Nullable<double> travelFractionPerStep = null)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex), realFunctionName, minNumSteps, travelFractionPerStep)
        { }

        /// <summary>
        /// Guards m_validEnumValues and m_maxRealValue together. Prepare data, surface input and
        /// display updates can arrive on different threads.
        /// </summary>
        private readonly object m_valueRangeLock = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="enumFunctionId">Target enum function</param>
        /// <param name="realFunctionName">Name of function to create that presents the target function as Real control/dispay</param>
        /// <param name="minNumSteps">Optional restriction that fewer than this many steps is sent to surface</param>
        /// <param name="travelFractionPerStep">Optional restriction of the travel fraction to make use of (between 0 and 1).</param>
        public EnumToReal(FunctionId enumFunctionId, string realFunctionName, Nullable<int> minNumSteps = null, Nullable<double> travelFractionPerStep = null)
        {
            m_minNumSteps = minNumSteps;
            m_travelFractionPerStep = travelFractionPerStep;
            // A comparison with null is false, so an omitted value passes straight through.
            if (m_travelFractionPerStep <= 0)
            {
                PriroraAssert.Fail($"EnumToReal invalid travelFractionPerStep {m_travelFractionPerStep}");
                m_travelFractionPerStep = null;
            }
            m_validEnumValues = new List<TEnum>();
            // Gives m_maxRealValue its floor of 1 before any prepare data arrives. No lock is
            // needed here because the object is not yet shared.
            CalculateRealValueRange();

            var enumFunctionName = realFunctionName + ".EnumToRealCtrl";
            m_enumControl = new EnumControl<TEnum>(enumFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this);
            m_realFunction = new EnumRealFunction<TEnum>(realFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this, s_defaultLegends);
            // Assigned last, so any callback it triggers finds both m_enumControl and
            // m_realFunction already built.
            Assigner.TheAssigner.AssignById(m_enumControl, enumFunctionId);
        }
        
        /// <summary>
        /// Handles a new value of type <see cref="TEnum"/> by sending a corresponding value to the real <see cref="AssignerFunction"/>.
        /// </summary>
        /// <param name="newEnumValue">Value of type <see cref="TEnum"/></param>
        private void EnumValueChanged(TEnum newEnumValue)
        {
            var realValue = MapEnumToRealValue(newEnumValue);
            if (!realValue.HasValue)
            {
                EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, "EnumValueChanged: Failed to find real value for enum entry {0}", newEnumValue);
            }
            // An entry that is not in the list still goes to the displays with its label, parked
            // at the minimum position.
            m_realFunction.SetRealAndEnumValue(realValue ?? MinRealValue, newEnumValue);
            // A change from elsewhere makes the cached value stale. Clearing it means the next
            // fader input is sent even if it picks the previously cached entry.
            if (m_cachedSendValue != null && !((TEnum)m_cachedSendValue).Equals(newEnumValue))
            {
                // We clear the send cache whenever we're sent real values that we forward to the enum as
                // if the external device changes its enum values, or the device changes its pre-reads, the
                // real value that we'll output may have changed.
                m_cachedSendValue = null;
            }
        }

        private void SelectEnumForRealValueInput(double realValueInput, short originatingSurfaceId)
        {
            var enumValue = MapRealValueToEnum(realValueInput);

            if (enumValue != null)
            {
                // Nullable Equals is false against a null cache, so the first input after a clear
                // is always sent.
                if (!enumValue.Equals(m_cachedSendValue))
                {
                    // ReSharper disable once PossibleInvalidOperationException
                    m_enumControl.SetEnumValue((TEnum) enumValue, originatingSurfaceId);
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Verbose, "Setting Enum {0} for real value {1}", enumValue, realValueInput);
                    m_cachedSendValue = enumValue;
                }
                else
                {
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Verbose, "Not sending Enum {0} for real value {1} as it's already been sent.", enumValue, realValueInput);
                }
            }
        }

        private void ControlPrepareDataChanged(PrepareEventArgs e)
        {
            IReadOnlyList<TEnum> newEnumEntries;
            if (e is EnumPrepareEventArgs<TEnum> args)
            {
                newEnumEntries = args.ValidEnumEntries;
                // Only a list of two or more entries is padded. Padding a single entry would gain
                // nothing. Example: 3 entries with m_minNumSteps 6 becomes A,B,C,C,C,C, so the
                // range is 0..5 and the last four positions all select C. Null m_minNumSteps makes
                // the comparison false.
                if (newEnumEntries.Count > 1 && newEnumEntries.Count < m_minNumSteps)
                {
                    var lastEntry = newEnumEntries[newEnumEntries.Count - 1];
                    var extendedEnums = newEnumEntries.ToList();
                    for (var i = extendedEnums.Count; i < m_minNumSteps; ++i)
                    {
                        extendedEnums.Add(lastEntry);
                    }

                    newEnumEntries = extendedEnums;
                }

            }
            else
            {
                // A plain PrepareEventArgs marked NotValid is the expected shape when the target
                // has nothing to offer, so only other cases are logged. Both cases leave the list
                // empty.
                if (e.GetType() != typeof(PrepareEventArgs) || e.OutputValid != OutputValidity.NotValid)
                {
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, "Received unsupported PrepareData {0}", e);
                }
                newEnumEntries = Array.Empty<TEnum>();
            }
            lock (m_valueRangeLock)
            {
                m_validEnumValues = newEnumEntries;
                CalculateRealValueRange();
            }
            // Called outside the lock. The count passed on includes any padding entries.
            m_realFunction.PassOnPrepareData(e, newEnumEntries.Count);
        }
        
        private void CalculateRealValueRange()
        {
            var numEntries = m_validEnumValues.Count;
            // Example: 5 entries give 4, so positions 0 to 4 each map to one entry. 0 or 1 entries
            // give 1.
            m_maxRealValue = Math.Max(numEntries - 1, 1);
        }

        private TEnum? MapRealValueToEnum(double realValue)
        {
            lock (m_valueRangeLock)
            {
                var validList = m_validEnumValues;
                // The range is 0..1 here, so without this check a value of 1 would round to index
                // 1 and miss the only entry.
                if (validList.Count == 1)
                {
                    // Single item - no maths or error could alter this.
                    return validList[0];
                }

                realValue = RangeLimitHelper.RangeLimit(realValue, MinRealValue, m_maxRealValue);
                // Math.Round rounds halves to even by default. So 1.5 gives 2 and 2.5 also gives
                // 2, which slightly shifts step boundaries.
                var index = Convert.ToInt32(Math.Round(realValue));
                // With an empty list the clamp still allows index 0 or 1, so this check is what
                // returns null there.
                if (index >= validList.Count)
                {
                    // Should never happen
                    return null;
                }

                return validList[index];
            }
        }

        /// <summary>
        /// Match an incoming value of the enum type to the indexed value
        /// </summary>
        /// <param name="enumValue">Possible value for the user enum</param>
        /// <returns>Index of the value in the incoming list, or null if not available</returns>
        private double? MapEnumToRealValue(TEnum enumValue)
        {
            lock (m_valueRangeLock)
            {
                var validList = m_validEnumValues;
                var position = 0;
                // Finds the first match. With padding, the repeated last entry therefore always
                // maps to its first position.
                for (; position < validList.Count; position++)
                {
                    if (validList[position].Equals(enumValue))
                    {
                        break;
                    }
                }

                if (position == validList.Count)
                {
                    return null;
                }
                // Example: 5 entries with max 4 put position 2 at 2/4*4 = 2.0, so each position
                // lands exactly on its own index. A single entry sits at the minimum.
                if (validList.Count == 1)
                {
                    return MinRealValue;
                }
                return MinRealValue + (double)(position / (double)(validList.Count - 1) * (m_maxRealValue - MinRealValue));
            }
        }

        /// <summary>
        /// Helper to implement an <see cref="AssignerControl"/> that is a simple map from a target <see cref="AssignerFunction"/>. 
        /// </summary>
        /// <typeparam name="TConEnum">Enum value received from displays</typeparam>
        protected class EnumControl<TConEnum> : AssignerControl where TConEnum : struct
        {
            private readonly EnumToReal<TConEnum> m_adaptor;

            public EnumControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, EnumToReal<TConEnum> adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                m_adaptor = adaptor;
            }

            /// <summary>
            /// <see cref="AssignerControl"/> implementation
            /// </summary>
            /// <param name="e">The received <see cref="ValueEventArgs"/></param>
            public override void Display(ValueEventArgs e)
            {

                if (e is EnumValueEventArgs<TConEnum> enumArgs)
                {
                    m_adaptor.EnumValueChanged(enumArgs.EnumValue);
                }
                else
                {
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, 0, "EnumToReal.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(EnumValueEventArgs<TConEnum>));
                }
            }

            /// <summary>
            /// <see cref="AssignerControl"/> implementation
            /// </summary>
            /// <param name="e">Current <see cref="PrepareEventArgs"/></param>
            public override void Prepare(PrepareEventArgs e)
            {
                m_adaptor.ControlPrepareDataChanged(e);
            }

            /// <summary>
            /// Sends a new enum value to displays
            /// </summary>
            /// <param name="newValue">The value to send</param>
            /// <param name="originatingSurfaceId">SurfaceId for Future use</param>
            public void SetEnumValue(TConEnum newValue, short originatingSurfaceId)
            {
                Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
            }

            /// <summary>
            /// Forwards an arbitrary <see cref="ValueEventArgs"/> to displays.
            /// </summary>
            /// <param name="e">The value</param>
            public void ForwardUnhandledEventArgs(ValueEventArgs e)
            {
                Send(e);
            }
        }

        /// <summary>
        /// Helper to implement an <see cref="AssignerFunction"/> that is a simple map from a target <see cref="AssignerControl"/>. 
        /// </summary>
        /// <typeparam name="TFuncEnum">Enum value send to displays</typeparam>
        protected class EnumRealFunction<TFuncEnum> : AssignerFunction
            where TFuncEnum : struct
        {
            private readonly EnumToReal<TFuncEnum> m_adaptor;

            public EnumRealFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, 
                int functionToCreateIndex, EnumToReal<TFuncEnum> adaptor, string[] initialLegends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                    DisplayAs.Real, null, InputValidity.NotValid, OutputValidity.NotValid, DisplayUnits.NoUnits)
            {
                m_adaptor = adaptor;
                AddLegends(initialLegends);
            }

            /// <summary>
            /// <see cref="AssignerFunction"/> implementation
            /// </summary>
            /// <param name="e">The received <see cref="ValueEventArgs"/></param>
            protected internal override void Input(ValueEventArgs e)
            {
                if (e is RealValueEventArgs realArgs)
                {
                    var surfaceId = realArgs.SurfaceId;
                    m_adaptor.SelectEnumForRealValueInput(realArgs.RealValue, surfaceId);
                }
                else if (e is ResetValueEventArgs || e is TouchValueEventArgs)
                {
                    // Reset and touch events carry no value to map, so they go to the enum target
                    // unchanged.
                    m_adaptor.m_enumControl.ForwardUnhandledEventArgs(e);
                }
                else
                {
                    EnumToRealTrace.Trace.TraceEvent(TraceEventType.Error, 0, "EnumToReal.Function.Input() called, but value isn't an expected type: {0}", e);
                }
            }

            /// <summary>
            /// Send new real and enum values to displays. Arguments do not have to align i.e. if enum value represents 10 real values
            /// just pass in the enum once followed by subsequent reals.
            /// </summary>
            /// <param name="realValue">The value to send</param>
            /// <param name="enumValue">The enum value to attach as a description to the <see cref="RealValueEventArgs"/></param>
            public void SetRealAndEnumValue(double realValue, TFuncEnum enumValue)
            {
                // The description of the enum becomes the control's label. A type argument that is
                // not an Enum gives an empty label.
                SendToDisplays(new CustomStringRealValueEventArgs(realValue, (enumValue as Enum)?.ToDescription() ?? string.Empty));
            }

            /// <summary>
            /// Passes some <see cref="PrepareEventArgs"/> onto displays
            /// </summary>
            /// <param name="enumFunctionPrepareArgs">Some <see cref="PrepareEventArgs"/> received from the linked <see cref="AssignerControl"/></param>
            /// <param name="numEnumValues">The number of enum steps valid for the linked control</param>
            public void PassOnPrepareData(PrepareEventArgs enumFunctionPrepareArgs, int numEnumValues)
            {
                // An empty entry list makes the function invalid even when the target reports
                // itself valid, because no position would select anything.
                var inputValid = enumFunctionPrepareArgs.InputValid == InputValidity.Valid && numEnumValues > 0;
                var outputValid = enumFunctionPrepareArgs.OutputValid == OutputValidity.Valid && numEnumValues > 0;
                SetInputValidity(inputValid ? InputValidity.Valid : InputValidity.NotValid, false);
                SetOutputValidity(outputValid ? OutputValidity.Valid : OutputValidity.NotValid, false);

                HelperFunctions.PassOnPrepareData(enumFunctionPrepareArgs, this, true, true, false, false);
            }

            /// <inheritdoc/>
            /// <summary>
            /// <see cref="AssignerFunction"/> implementation: Populates <see cref="RealPrepareEventArgs"/> from internal extremae.
            /// </summary>
            protected override void CollatePrepareData()
            {
                var realArgs = PrepareData as RealPrepareEventArgs;
                if (realArgs == null)
                {
                    realArgs = new RealPrepareEventArgs();
                    PrepareData = realArgs;
                }
                lock (m_adaptor.m_valueRangeLock)
                {
                    realArgs.TravelMin = realArgs.ScaledMin = MinRealValue;
                    realArgs.TravelMax = realArgs.ScaledMax = m_adaptor.m_maxRealValue;
                    // Example: fraction 0.1 with max 4 gives 1/(0.1*4) = 2.5. One step of 1.0 then
                    // takes a tenth of the travel.
                    realArgs.TravelMultiplier = m_adaptor.m_travelFractionPerStep == null ? 1.0 : 1.0 / ((double)m_adaptor.m_travelFractionPerStep * m_adaptor.m_maxRealValue);
                }
                // The fields are filled first so the base call works with the current range.
                base.CollatePrepareData();
            }
        }
    }

    static class EnumToRealTrace
    {
        public static SeverityTraceSource Trace { get; } = new SeverityTraceSource("EnumToReal");
    }
}
