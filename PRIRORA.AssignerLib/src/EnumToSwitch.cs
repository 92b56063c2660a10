/*
 * Binds an enum-valued function to a generated switch function so that one switch can step through
 * enum values and show the current one. A nested control is assigned to the enum function. Its
 * Prepare forwards validity, colour and legend data onto the switch function. Its Display reports
 * the enum value, which sets the switch LED from the LED map and, in one legend mode, the legends.
 * A push on the switch picks the entry after the current one and sends it back through that
 * control, so the current value only moves once the enum function reports it. Forced on and off
 * select fixed or lazily derived values, and the current value is shared between these paths under
 * one lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib {
    public partial class EnumToSwitch<TEnum> where TEnum : struct {
        /// <summary>
        /// Chooses where the switch LED gets its value; the constructor picks LedFollowsFunction
        /// whenever an LED map exists, including the all-On map built for display-only switches.
        /// </summary>
        protected enum LedMode {
            /// <summary>
            /// LED goes On at each push and Off at each release, regardless of the enum value.
            /// </summary>
            LedFollowsPress,
            /// <summary>
            /// LED shows the map entry for the enum function's current value, or Off when the value
            /// is null or not in the map.
            /// </summary>
            LedFollowsFunction
        }

        /// <summary>
        /// Chooses where the switch legends come from; when none is given, it is Fixed if legends
        /// were passed and FollowEnumFunctionLegends otherwise.
        /// </summary>
        public enum LegendMode {
            /// <summary>
            /// Legends stay as set at construction; prepare data never replaces them.
            /// </summary>
            Fixed,
            /// <summary>
            /// Legends are copied from the enum function's prepare data on every Prepare.
            /// </summary>
            FollowEnumFunctionLegends,
            /// <summary>
            /// Legends are replaced on each value change by the value's descriptions, falling back
            /// to the manual legends and then the placeholder.
            /// </summary>
            FollowEnumFunctionValue
        }

        /// <summary>
        /// Placeholder legend for switches built without legends, shown until prepare data or a
        /// value change replaces it in the modes that do so.
        /// </summary>
        private static readonly string[] s_defaultLegends = {"----"};
        /// <summary>
        /// Every value of TEnum in Enum.GetValues order, built once per closed type and used when
        /// no value list is given; TEnum must be an enum type, since Enum.GetValues rejects other
        /// types.
        /// </summary>
        private static readonly IReadOnlyList<TEnum> s_allEnumValuesList = new List<TEnum>(Enum.GetValues(typeof(TEnum)).Cast<TEnum>());

        /// <summary>
        /// Caches one single-entry list per enum value; being static in a generic class, each TEnum
        /// has its own cache, shared by all its instances and guarded by locking the dictionary
        /// itself.
        /// </summary>
        private static readonly Dictionary<TEnum, IReadOnlyList<TEnum>> s_listIternCache = new Dictionary<TEnum, IReadOnlyList<TEnum>>();
        /// <summary>
        /// Same per-value caching for single-entry LED maps whose only entry is On.
        /// </summary>
        private static readonly Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>> s_dictionaryInternCache = new Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>>();

        /// <summary>
        /// Control assigned to the enum function; it receives the enum function's prepare and
        /// display data and is also the path for sending new values to it.
        /// </summary>
        private readonly EnumControl<TEnum> m_enumControl;
        /// <summary>
        /// Switch function built by this adaptor; its pushes and forced states drive value
        /// selection.
        /// </summary>
        private readonly EnumSwitchFunction<TEnum> m_switchFunction;
        public AssignerFunction SwitchAssignerFunction => m_switchFunction;

        /// <summary>
        /// Values the switch steps through, in list order; defaults to all enum values and must
        /// hold at least one for a push to find a first entry.
        /// </summary>
        private readonly IReadOnlyList<TEnum> m_enumValues;
        /// <summary>
        /// Optional LED value per enum value; when null the LED follows presses and no default
        /// forced on or off value can be found.
        /// </summary>
        private readonly Dictionary<TEnum, LedValueEventArgs> m_switchLedValues;

        /// <summary>
        /// Guards m_currentValue between the display path that writes it and the push path that
        /// reads it.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Last value reported by the enum function; null before the first display and after the
        /// enum function reports invalid output, which makes the next push start at the first
        /// entry.
        /// </summary>
        private TEnum? m_currentValue;

        private readonly LegendMode m_legendMode;
        /// <summary>
        /// True when no base colour was given, so the enum function's base colour is copied onto
        /// the switch.
        /// </summary>
        private readonly bool m_passBaseColourThrough;
        /// <summary>
        /// False for display-only switches, so the enum function's input validity is not copied
        /// onto them.
        /// </summary>
        private readonly bool m_passInputValidityThrough;

        /// <summary>
        /// Value selected on SwitchForcedOn; null means that event does nothing.
        /// </summary>
        private TEnum? m_switchOnValue;
        /// <summary>
        /// Value selected on SwitchForcedOff; null means that event does nothing.
        /// </summary>
        private TEnum? m_switchOffValue;

        /// <summary>
        /// Set when switching on and off is allowed but no on value was given; cleared once the
        /// value is derived, even if the result is null, so the search runs at most once.
        /// </summary>
        private bool m_onValueAutoGenerationRequired;
        /// <summary>
        /// As above for the off value.
        /// </summary>
        private bool m_offValueAutoGenerationRequired;
        /// <summary>
        /// Legends as passed in, possibly null; kept as the fallback for value-following legends.
        /// </summary>
        private IReadOnlyList<string> m_manualLegends;

        // default constructor: both function
        public EnumToSwitch(string enumFunctionName, AssignerRegularity enumFunctionRegularity,
            int enumFunctionRegular, int enumFunctionIndex,
            string switchFunctionName, IReadOnlyList<string> switchFunctionLegends, TEnum enumValue,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                new FunctionId(switchFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                switchFunctionLegends, enumValue, switchFunctionBaseColour,
                switchOffValue, allowSwitchOnOff, displayOnly) {
        }

        // .. switch with legends only
        public EnumToSwitch(string enumFunctionName, AssignerRegularity enumFunctionRegularity,
            int enumFunctionRegular, int enumFunctionIndex,
            FunctionId switchFunctionId, IReadOnlyList<string> switchFunctionLegends, TEnum enumValue,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                switchFunctionId,
                switchFunctionLegends, enumValue, switchFunctionBaseColour,
                switchOffValue, allowSwitchOnOff, displayOnly) {
        }

        // .. switch function id complete constructor
        public EnumToSwitch(FunctionId enumFunctionId, string switchFunctionName,
            IReadOnlyList<string> switchFunctionLegends, TEnum enumValue,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOffValue = null, bool allowSwitchOnOff = true, bool displayOnly = false)
            : this(enumFunctionId,
                new FunctionId(switchFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular,
                    enumFunctionId.Index), switchFunctionLegends, enumValue, switchFunctionBaseColour,
                switchOffValue, allowSwitchOnOff, displayOnly) {
        }

        // .. default constructor: both function
        public EnumToSwitch(string enumFunctionName, AssignerRegularity enumFunctionRegularity,
            int enumFunctionRegular, int enumFunctionIndex,
            string switchFunctionName, IReadOnlyList<string> switchFunctionLegends = null,
            IReadOnlyList<TEnum> enumValues = null, Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOnValue = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true,
            bool displayOnly = false, LegendMode? legendMode = null)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                new FunctionId(switchFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                switchFunctionLegends,
                enumValues, switchLedValues, switchFunctionBaseColour,
                switchOnValue, switchOffValue, allowSwitchOnOff, displayOnly, legendMode) {
        }

        // .. switch with legends only
        public EnumToSwitch(string enumFunctionName, AssignerRegularity enumFunctionRegularity,
            int enumFunctionRegular, int enumFunctionIndex,
            FunctionId switchFunctionId, IReadOnlyList<string> switchFunctionLegends = null,
            IReadOnlyList<TEnum> enumValues = null, Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOnValue = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true,
            bool displayOnly = false, LegendMode? legendMode = null)
            : this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                switchFunctionId,
                switchFunctionLegends,
                enumValues, switchLedValues, switchFunctionBaseColour,
                switchOnValue, switchOffValue, allowSwitchOnOff, displayOnly, legendMode) {
        }

        // .. switch function id complete constructor
        public EnumToSwitch(FunctionId enumFunctionId, string switchFunctionName,
            IReadOnlyList<string> switchFunctionLegends = null,
            IReadOnlyList<TEnum> enumValues = null, Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOnValue = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true,
            bool displayOnly = false, LegendMode? legendMode = null)
            : this(enumFunctionId,
                new FunctionId(switchFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular,
                    enumFunctionId.Index),
                switchFunctionLegends,
                enumValues, switchLedValues, switchFunctionBaseColour,
                switchOnValue, switchOffValue, allowSwitchOnOff, displayOnly, legendMode) {
        }

        // .. switch function id complete constructor
        public EnumToSwitch(FunctionId enumFunctionId, FunctionId switchFunctionId,
            IReadOnlyList<string> switchFunctionLegends = null,
            IReadOnlyList<TEnum> enumValues = null, Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOnValue = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true,
            bool displayOnly = false, LegendMode? legendMode = null) {
            // Example: legends given and no mode give Fixed; null legends and no mode give
            // FollowEnumFunctionLegends; an explicit mode wins in both cases.
            m_legendMode = legendMode ?? (switchFunctionLegends != null ? LegendMode.Fixed : LegendMode.FollowEnumFunctionLegends);
            m_enumValues = enumValues ?? s_allEnumValuesList;
            m_switchLedValues = switchLedValues;

            m_manualLegends = switchFunctionLegends;

            // for displayOnly -> all on in the values, does not work in the above null check
            // as legends will default to all legends on normally!
            if (m_switchLedValues == null && displayOnly) {
                // Every value maps to On, so the LED mode below becomes LedFollowsFunction; the
                // derived off value is then always null, and an on value exists only for a
                // one-value list.
                m_switchLedValues = m_enumValues.ToDictionary(curEnumValue => curEnumValue, _ => LedValueEventArgs.On);
            }
            
            // When switching on and off is not allowed, any given on and off values are dropped
            // and no defaults are derived, so forced events are ignored.
            m_switchOnValue = allowSwitchOnOff ? switchOnValue : null;
            m_switchOffValue = allowSwitchOnOff ? switchOffValue : null;

            // cache auto gen needed
            m_onValueAutoGenerationRequired = !m_switchOnValue.HasValue && allowSwitchOnOff;
            // The defaults are derived later, on the first call to GetSwitchOnValue or
            // GetSwitchOffValue, from the values and LED map set above.
            m_offValueAutoGenerationRequired = !m_switchOffValue.HasValue && allowSwitchOnOff;

            // The control reuses the switch function's regularity, regular and index, and takes
            // its name from the switch name.
            var controlName = switchFunctionId.Name + "EnumToSwitchControl";
            // Passing this lets the control's Prepare and Display calls reach the adaptor.
            m_enumControl = new EnumControl<TEnum>(controlName, switchFunctionId.Regularity,
                switchFunctionId.Regular, switchFunctionId.Index, this);
            
            // Starting legends only; depending on the legend mode they are later replaced by
            // prepare data or by value descriptions.
            var actualLegends = switchFunctionLegends ?? s_defaultLegends;

            // With no colour given, the switch starts with default(LedColourType) and takes the
            // enum function's colour from prepare data.
            m_passBaseColourThrough = !switchFunctionBaseColour.HasValue;
            m_passInputValidityThrough = !displayOnly;
            // LedFollowsPress only when no LED map was given and displayOnly is false, since
            // displayOnly creates a map above.
            LedMode ledMode = m_switchLedValues == null
                ? LedMode.LedFollowsPress
                : LedMode.LedFollowsFunction;
            // The switch gets this adaptor so that its inputs can call back into value selection.
            m_switchFunction = new EnumSwitchFunction<TEnum>(switchFunctionId, ledMode, this,
                actualLegends, switchFunctionBaseColour.GetValueOrDefault());

            // Runs last, so the switch function, control and LED map are all set before the
            // control is tied to the enum function and can receive its data.
            Assigner.TheAssigner.AssignById(m_enumControl, enumFunctionId);
        }

        /// <summary>
        /// Finds the single listed value whose LED map entry is not Off; zero or several such
        /// values, or no map, give null. Example: values A, B, C with map {B: On} give B, while map
        /// {B: On, C: On} gives null.
        /// </summary>
        private TEnum? FindDefaultSwitchOnValue() {
            TEnum? result = null;
            var foundValues = m_enumValues.Where(curEnumValue => m_switchLedValues != null && 
                                                                  m_switchLedValues.ContainsKey(curEnumValue) &&
                                                                  m_switchLedValues[curEnumValue].LedStatus != LedStatus.Off)
                .ToArray();
            if (foundValues.Length == 1) {
                result = foundValues[0];
            }

            return result;
        }

        /// <summary>
        /// Finds the single listed value that is Off in the LED map or has no entry; zero or
        /// several matches, or a null map, give null. Example: values A, B with map {B: On} give A,
        /// while values A, B, C with the same map give null because A and C both match.
        /// </summary>
        private TEnum? FindDefaultSwitchOffValue() {
            TEnum? result = null;
            var foundValues = m_enumValues.Where(curEnumValue => m_switchLedValues != null && 
                                                                  (m_switchLedValues.ContainsKey(curEnumValue) &&
                                                                   m_switchLedValues[curEnumValue].LedStatus == LedStatus.Off || !m_switchLedValues.ContainsKey(curEnumValue)))
                .ToArray();
            if (foundValues.Length == 1) {
                result = foundValues[0];
            }
            
            return result;
        }

        /// <summary>
        /// Control side of the adaptor, constructed here only with TEnum; it forwards the enum
        /// function's prepare and display data to the adaptor and sends selected values back.
        /// </summary>
        protected class EnumControl<TConEnum> : AssignerControl where TConEnum : struct {
            private readonly EnumToSwitch<TConEnum> m_adaptor;
            /// <summary>
            /// Output validity from the last Prepare; false until the first Prepare, so displays
            /// before then are ignored.
            /// </summary>
            private bool m_outputValid;

            public EnumControl(string controlName, AssignerRegularity controlRegularity, int controlRegular,
                int controlIndex, EnumToSwitch<TConEnum> adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex) {
                m_adaptor = adaptor;
            }

            /// <summary>
            /// Only EnumValueEventArgs for this enum type are accepted; any other value type is
            /// logged as an error and dropped.
            /// </summary>
            public override void Display(ValueEventArgs e) {
                if (!(e is EnumValueEventArgs<TConEnum> enumValue)) {
                    EnumToSwitchTrace.Trace.TraceEvent(TraceEventType.Error, 0,
                        "EnumToSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(),
                        typeof(EnumValueEventArgs<TConEnum>));
                    return;
                }

                // ignore invalid input from switch
                if (m_outputValid) {
                    // Updates the adaptor's current value, its LED and, in one legend mode, its
                    // legends.
                    m_adaptor.EnumValueChanged(enumValue.EnumValue);
                }
            }

            public override void Prepare(PrepareEventArgs e) {
                // Stored before forwarding, so a following Display sees the new validity.
                m_outputValid = e.OutputValid == OutputValidity.Valid;
                // Forwards validity, colour and, if configured, legends to the switch function.
                m_adaptor.ControlPrepareDataChanged(e);

                // On invalid output the current value is cleared, which turns the LED Off and
                // restarts the stepping order at the first entry.
                if (!m_outputValid) {
                    m_adaptor.EnumValueChanged(null);
                }
            }

            /// <summary>
            /// Sends the value to the enum function, tagged with the surface that caused it; the
            /// adaptor's current value changes only when the enum function reports back through
            /// Display.
            /// </summary>
            public void SetEnumValue(TConEnum newValue, short originatingSurfaceId) {
                Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
            }
        }

        /// <summary>
        /// Switch side of the adaptor; it starts with the LED Off and all validities and units
        /// invalid until the first prepare data arrives, and carries the given legends and base
        /// colour.
        /// </summary>
        protected class EnumSwitchFunction<TFuncEnum> : AssignerFunction where TFuncEnum : struct {
            public const int ShortLegendLength = 4;
            private readonly EnumToSwitch<TFuncEnum> m_adaptor;
            private readonly LedMode m_ledMode;

            public EnumSwitchFunction(FunctionId functionToCreateId, LedMode ledMode, EnumToSwitch<TFuncEnum> adaptor,
                IReadOnlyList<string> legends, LedColourType baseColour)
                : base(functionToCreateId,
                    DisplayAs.Switch,
                    LedValueEventArgs.Off, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.Invalid,
                    baseColour, true) {
                m_adaptor = adaptor;
                m_ledMode = ledMode;
                AddLegends(legends);
            }

            /// <summary>
            /// Only SwitchValueEventArgs are accepted; other types are logged and dropped, as are
            /// switch event types not listed below.
            /// </summary>
            protected internal override void Input(ValueEventArgs e) {
                if (!(e is SwitchValueEventArgs switchValue)) {
                    EnumToSwitchTrace.Trace.TraceEvent(TraceEventType.Error, 0,
                        "EnumToSwich.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }

                var originantingSurfaceId = switchValue.SurfaceId;

                switch (switchValue.SwitchValue) {
                    case SwitchEventType.ValuePushed:
                        // The selection is sent before the press LED is lit.
                        m_adaptor.SelectNextEnumEntry(originantingSurfaceId);
                        if (m_ledMode == LedMode.LedFollowsPress) {
                            SendToDisplays(LedValueEventArgs.On);
                        }

                        break;
                    case SwitchEventType.ValueReleased:
                        // In LedFollowsFunction mode a release changes nothing, and the LED keeps
                        // its value-driven state.
                        if (m_ledMode == LedMode.LedFollowsPress) {
                            SendToDisplays(LedValueEventArgs.Off);
                        }

                        break;
                    case SwitchEventType.SwitchForcedOn:
                        // May derive the default on value on first use; null leaves the enum
                        // unchanged.
                        var onValue = m_adaptor.GetSwitchOnValue();
                        if (onValue != null) {
                            m_adaptor.SelectEnumEntry(onValue.Value, originantingSurfaceId);
                        }

                        break;
                    case SwitchEventType.SwitchForcedOff:
                        // Same for the off value.
                        var offValue = m_adaptor.GetSwitchOffValue();
                        if (offValue != null) {
                            m_adaptor.SelectEnumEntry(offValue.Value, originantingSurfaceId);
                        }

                        break;
                }
            }

            /// <summary>
            /// Value-driven LED updates are dropped in LedFollowsPress mode, so only presses drive
            /// the LED there.
            /// </summary>
            public void SetLedValue(LedValueEventArgs ledValue) {
                if (m_ledMode == LedMode.LedFollowsFunction) {
                    SendToDisplays(ledValue);
                }
            }
        }

        /// <summary>
        /// Called from the control's Display with a value and from Prepare with null when output is
        /// invalid. Example: map {A: On} and value B give Off, as do a null value or a missing map.
        /// </summary>
        protected virtual void EnumValueChanged(TEnum? newValue) {
            if (!newValue.HasValue || 
                m_switchLedValues == null ||
                !m_switchLedValues.TryGetValue(newValue.Value, out LedValueEventArgs ledValue)) {
                ledValue = LedValueEventArgs.Off;
            }

            // Written under the lock that SelectNextEnumEntry uses to read it; the LED and legend
            // updates after it run outside the lock.
            lock (m_lock) {
                m_currentValue = newValue;
            }
            m_switchFunction.SetLedValue(ledValue);

            // update legends
            if (m_legendMode == LegendMode.FollowEnumFunctionValue) {
                // A null value makes the cast null, and a null description result also falls
                // through, first to the manual legends and then to the placeholder.
                var legends = (newValue as Enum)?.ToDescriptions() ?? m_manualLegends ?? s_defaultLegends;

                m_switchFunction.ReplaceLegends(legends, true);
            }
        }

        /// <summary>
        /// Picks the entry after the current value in m_enumValues, wrapping at the end; a null
        /// current value, or one not in the list, gives the first entry. Example: values A, B, C
        /// with current C find index 2, and (2+1)%3 = 0 gives A; a null current keeps index -1 and
        /// gives A.
        /// </summary>
        protected void SelectNextEnumEntry(short originatingSurfaceId) {
            TEnum newValue;
            // normal selection mode
            lock (m_lock) {
                // -1 marks no current value; a search that finds nothing leaves the index equal to
                // Count, which the check below treats the same way.
                int currentIndex = -1;
                if (m_currentValue != null) {
                    // search position of current 
                    currentIndex = 0;
                    for (; currentIndex < m_enumValues.Count; currentIndex++) {
                        if (EqualityComparer<TEnum>.Default.Equals(m_enumValues[currentIndex], m_currentValue.Value)) {
                            break;
                        }
                    }
                }

                // Either marker sends the selection to the first entry, which needs a non-empty
                // list.
                if (currentIndex < 0 || currentIndex >= m_enumValues.Count) {
                    // not found, select first
                    newValue = m_enumValues[0];
                } else {
                    // succ item
                    var next = (currentIndex + 1) % m_enumValues.Count;
                    newValue = m_enumValues[next];
                }
            }
            
            // Sent outside the lock; m_currentValue is left unchanged here, so two pushes before
            // the enum function reports back select the same entry.
            SelectEnumEntry(newValue, originatingSurfaceId);
        }

        /// <summary>
        /// Pushes and forced on/off events all reach the enum function through here.
        /// </summary>
        protected void SelectEnumEntry(TEnum enumEntry, short originatingSurfaceId) {
            m_enumControl.SetEnumValue(enumEntry, originatingSurfaceId);
        }

        /// <summary>
        /// Legends pass only in FollowEnumFunctionLegends mode, base colour only when none was
        /// fixed, input validity except for display-only switches, and output validity always.
        /// </summary>
        private void ControlPrepareDataChanged(PrepareEventArgs e) {
            HelperFunctions.PassOnPrepareData(e, m_switchFunction, m_legendMode == LegendMode.FollowEnumFunctionLegends,
                m_passBaseColourThrough, true, m_passInputValidityThrough);
        }

        /// <summary>
        /// Derives the on value once, on the first call, when it was not given and switching on and
        /// off is allowed; later calls return the cached result, null included.
        /// </summary>
        public TEnum? GetSwitchOnValue() {
            if (m_onValueAutoGenerationRequired) {
                // auto generate
                m_switchOnValue = FindDefaultSwitchOnValue();
                m_onValueAutoGenerationRequired = false;
            }

            return m_switchOnValue;
        }

        /// <summary>
        /// Off-value counterpart of GetSwitchOnValue, with the same one-time derivation.
        /// </summary>
        public TEnum? GetSwitchOffValue() {
            if (m_offValueAutoGenerationRequired) {
                // auto generate
                m_switchOffValue = FindDefaultSwitchOffValue();
                m_offValueAutoGenerationRequired = false;
            }

            return m_switchOffValue;
        }

        /// <summary>
        /// Returns the same one-element array for a given value on every call, creating it on the
        /// first request while holding the cache lock.
        /// </summary>
        private static IReadOnlyList<TEnum> MapToGeneralCaseSingleEntryList(TEnum enumValue) {
            IReadOnlyList<TEnum> result;

            lock (s_listIternCache) {
                if (!s_listIternCache.TryGetValue(enumValue, out result)) {
                    result = new[] {enumValue};
                    s_listIternCache.Add(enumValue, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the same one-entry map, from the value to On, for a given value on every call,
        /// so callers share that instance.
        /// </summary>
        private static Dictionary<TEnum, LedValueEventArgs> MapToGeneralCaseSingleEntryLedArgsDictionary(
            TEnum enumValue) {
            Dictionary<TEnum, LedValueEventArgs> result;

            lock (s_dictionaryInternCache) {
                if (!s_dictionaryInternCache.TryGetValue(enumValue, out result)) {
                    result = new Dictionary<TEnum, LedValueEventArgs> {{enumValue, LedValueEventArgs.On}};
                    s_dictionaryInternCache.Add(enumValue, result);
                }
            }

            return result;
        }
    }
}
