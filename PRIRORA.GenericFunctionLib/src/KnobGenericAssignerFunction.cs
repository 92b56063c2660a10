/*
 * Maps a knob-style real input onto a generic function. It clamps incoming values to the
 * function's grouped range, turns changes in a linked input knob into a new value for this
 * function, and pairs display and current values for output. All knob settings live in one
 * ExtraProperties object. Instances whose settings are all defaults, apart from travel multiplier,
 * scale and linking behaviour, share a cached object from a static dictionary keyed on those three
 * values and guarded by one lock. Because of that sharing, the TravelMultiplier setter copies a
 * shared object before changing it, then calls PrepareAgain so CollatePrepareData can pick up the
 * new value.
 */
namespace PRIRORA.GenericFunctionLib
{
    using NetworkTypes;
    using UtilsLib;

    using Severity;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public class KnobGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// Holds every knob setting behind read-only properties. Only TravelMultiplier can change
        /// after construction, which is why a shared instance must be copied before it is set.
        /// </summary>
        private sealed class ExtraProperties
        {
            private readonly bool m_inverted;
            /// <summary>
            /// Both acceleration limits default to NaN. The outer constructor shares a cached
            /// instance only when both are NaN, and CollatePrepareData passes them into the prepare
            /// data as they are.
            /// </summary>
            private readonly double m_accelerateBelow;
            private readonly double m_accelerateAbove;
            /// <summary>
            /// The one mutable field, written in this file only through the outer TravelMultiplier
            /// setter, after that setter has made sure this object is not a cached shared one.
            /// </summary>
            private double m_travelMultiplier;
            private readonly ScaleType m_scale;
            private readonly LinkBehaviour m_linkingBehaviour;
            private readonly bool m_infiniteRotation;
            private readonly bool m_topDownVerticalTravel;
            private readonly double m_skew;

            public bool Inverted
            {
                get { return m_inverted; }
            }
            public double AccelerateBelow
            {
                get { return m_accelerateBelow; }
            }
            public double AccelerateAbove
            {
                get { return m_accelerateAbove; }
            }
            public double TravelMultiplier
            {
                get { return m_travelMultiplier; }
                set { m_travelMultiplier = value; }
            }
            public ScaleType Scale
            {
                get { return m_scale; }
            }
            public LinkBehaviour LinkingBehaviour
            {
                get { return m_linkingBehaviour; }
            }
            public bool InfiniteRotation
            {
                get { return m_infiniteRotation; }
            }
            public bool TopDownVerticalTravel
            {
                get { return m_topDownVerticalTravel; }
            }
            public double Skew
            {
                get { return m_skew; }
            }

            /// <summary>
            /// Defaults match the outer class constants, so GetDefaultExtraProperties can build a
            /// cached instance from travel multiplier, scale and linking behaviour alone.
            /// </summary>
            public ExtraProperties(
                bool inverted = DefaultInverted,
                double accelerateBelow = Double.NaN,
                double accelerateAbove = Double.NaN,
                double travelMultiplier = DefaultTravelMultiplier,
                ScaleType scale = DefaultScaleType,
                LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour,
                bool infiniteRotation = DefaultInfiniteRotation,
                bool topDownVerticalTravel = DefaultTopDownVerticalTravel,
                double skew = DefaultSkew)
            {
                m_inverted = inverted;
                m_accelerateBelow = accelerateBelow;
                m_accelerateAbove = accelerateAbove;
                m_travelMultiplier = travelMultiplier;
                m_scale = scale;
                m_linkingBehaviour = linkingBehaviour;
                m_infiniteRotation = infiniteRotation;
                m_topDownVerticalTravel = topDownVerticalTravel;
                m_skew = skew;
            }

            /// <summary>
            /// Copy constructor used by the TravelMultiplier setter to detach a knob from a shared
            /// default instance; all nine settings are carried over.
            /// </summary>
            public ExtraProperties(ExtraProperties source)
                : this(source.Inverted,
                       source.AccelerateBelow,
                       source.AccelerateAbove,
                       source.TravelMultiplier,
                       source.Scale,
                       source.LinkingBehaviour,
                       source.InfiniteRotation,
                       source.TopDownVerticalTravel,
                       source.Skew)
            {
            }
        }

        /// <summary>
        /// Either an instance owned by this knob or one shared through s_defaultExtraProperties,
        /// depending on which constructor branch ran and whether the setter has since made a
        /// private copy.
        /// </summary>
        private ExtraProperties m_extraProperties;

        /// <summary>
        /// Cache of shared settings objects keyed by travel multiplier, scale and linking
        /// behaviour. Entries are added but never removed, and the dictionary is only touched under
        /// s_defaultExtraPropertiesLock.
        /// </summary>
        private static readonly Dictionary<TravelMultiplierScaleAndLinking, ExtraProperties> s_defaultExtraProperties =
            new Dictionary<TravelMultiplierScaleAndLinking, ExtraProperties>();
        /// <summary>
        /// Serialises every access to s_defaultExtraProperties, including the setter's
        /// check-and-copy step, since Dictionary is not safe for concurrent reads and writes.
        /// </summary>
        private static readonly object s_defaultExtraPropertiesLock = new object();

        /// <summary>
        /// Cache key. Two keys match when all three values are equal, and travel multiplier uses
        /// exact double equality, so 1 and 1.0000001 produce separate cache entries.
        /// </summary>
        private sealed class TravelMultiplierScaleAndLinking : IEquatable<TravelMultiplierScaleAndLinking>
        {
            private double TravelMultiplier { get; }
            private ScaleType Scale { get; }
            private LinkBehaviour LinkingBehaviour { get; }

            public TravelMultiplierScaleAndLinking(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour)
            {
                TravelMultiplier = travelMultiplier;
                Scale = scale;
                LinkingBehaviour = linkingBehaviour;
            }

            [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
            public bool Equals(TravelMultiplierScaleAndLinking other)
            {
                return (
                           other != null &&
                           (
                               TravelMultiplier == other.TravelMultiplier &&
                               Scale == other.Scale &&
                               LinkingBehaviour == other.LinkingBehaviour
                           )
                       );
            }

            public override bool Equals(object other)
            {
                if (other == null)
                {
                    return false;
                }

                var typedOther = other as TravelMultiplierScaleAndLinking;

                return (
                           typedOther != null &&
                           Equals(typedOther)
                       );
            }

            /// <summary>
            /// Combines the three hashes with XOR; equal keys always give equal hashes, which is
            /// what Dictionary lookup needs.
            /// </summary>
            public override int GetHashCode()
            {
                return (
                           TravelMultiplier.GetHashCode() ^
                           Scale.GetHashCode() ^
                           LinkingBehaviour.GetHashCode()
                       );
            }
        }

        /// <summary>
        /// Error log for invalid value types seen by the assigner methods below.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = 
            new SeverityTraceSource("KnobGenericAssignerFunction");

        /// <summary>
        /// How this knob follows a linked input knob in GetLinkedInputValue. Auto picks Factor or
        /// Offset from the function's grouping, Factor scales by the input's ratio of change,
        /// Offset adds the input's difference, and Locked copies the input's value.
        /// </summary>
        public enum LinkBehaviour
        {
            Auto = 0,
            Factor = 1,
            Offset = 2,
            Locked = 3
        }

        /// <summary>
        /// Default arguments for both constructors and for ExtraProperties. The main constructor
        /// also compares against them to decide whether a shared cached settings object can be
        /// used.
        /// </summary>
        protected const bool DefaultInverted = false;
        protected const double DefaultTravelMultiplier = 1;
        protected const ScaleType DefaultScaleType = ScaleType.Linear;
        protected const LinkBehaviour DefaultLinkingBehaviour = LinkBehaviour.Auto;
        protected const bool DefaultInfiniteRotation = false;
        protected const bool DefaultTopDownVerticalTravel = false;
        protected const double DefaultSkew = 1;

        /// <summary>
        /// Read-only views onto m_extraProperties; only TravelMultiplier below has a setter.
        /// </summary>
        public bool Inverted
        {
            get { return m_extraProperties.Inverted; }
        }
        public ScaleType Scale
        {
            get { return m_extraProperties.Scale; }
        }        
        public LinkBehaviour LinkingBehaviour
        {
            get { return m_extraProperties.LinkingBehaviour; }
        }
        public bool InfiniteRotation
        {
            get { return m_extraProperties.InfiniteRotation; }
        }
        public bool TopDownVerticalTravel
        {
            get { return m_extraProperties.TopDownVerticalTravel; }
        }
        public double AccelerateBelow
        {
            get { return m_extraProperties.AccelerateBelow; }
        }
        public double AccelerateAbove
        {
            get { return m_extraProperties.AccelerateAbove; }
        }
        public double Skew
        {
            get { return m_extraProperties.Skew; }
        }

        public double TravelMultiplier
        {
            get { return m_extraProperties.TravelMultiplier; }
            // Writing to a shared cached object would change the multiplier for every knob using
            // it. So, under the lock, the setter first swaps a shared object for a private copy
            // and then writes to it. The cache entry keeps its original value and key.
            set
            {
                lock (s_defaultExtraPropertiesLock)
                {                    
                    // If default object being used elsewhere take a copy
                    if (s_defaultExtraProperties.Values.Contains(m_extraProperties))
                    {
                        m_extraProperties = new ExtraProperties(m_extraProperties);
                    }

                    m_extraProperties.TravelMultiplier = value;
                }

                // Called outside the lock once the new multiplier is in place, so anything
                // PrepareAgain reads through TravelMultiplier sees the new value.
                PrepareAgain();
            }
        }
        
        /// <summary>
        /// accelerateBelow and accelerateAbove default to NaN. displayUnits goes only to the base,
        /// and the remaining knob settings end up in m_extraProperties.
        /// </summary>
        public KnobGenericAssignerFunction(FunctionId functionId,                                           
                                           DisplayAs displayAs,
                                           IReadOnlyList<string> legends,
                                           RealGenericFunction genFunc,
                                           bool inverted = DefaultInverted,                                           
                                           ScaleType scale = DefaultScaleType,
                                           double accelerateBelow = Double.NaN,
                                           double accelerateAbove = Double.NaN,
                                           double travelMultiplier = DefaultTravelMultiplier,                                           
                                           DisplayUnits displayUnits = DisplayUnits.Value,
                                           LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour,
                                           bool infiniteRotation = DefaultInfiniteRotation,
                                           bool topDownVerticalTravel = DefaultTopDownVerticalTravel,
                                           double skew = DefaultSkew) :
            base(functionId, displayAs, legends, genFunc, displayUnits)
        {

            // Shared objects differ only in travel multiplier, scale and linking, so the cache is
            // used only when every other setting equals its default and both acceleration limits
            // are NaN. Any other combination gets its own object; for example, inverted true or
            // skew 2 always gives a private instance.
            if (inverted == DefaultInverted &&
                Double.IsNaN(accelerateBelow) &&
                Double.IsNaN(accelerateAbove) &&
                infiniteRotation == DefaultInfiniteRotation &&
                topDownVerticalTravel == DefaultTopDownVerticalTravel &&
                skew == DefaultSkew)
            {
                m_extraProperties = GetDefaultExtraProperties(travelMultiplier,
                                                              scale,
                                                              linkingBehaviour);
            }
            else
            {
                m_extraProperties =
                    new ExtraProperties(inverted,
                                        accelerateBelow,
                                        accelerateAbove,
                                        travelMultiplier,
                                        scale,
                                        linkingBehaviour,
                                        infiniteRotation,
                                        topDownVerticalTravel,
                                        skew);
            }
        }

        /// <summary>
        /// Builds the FunctionId from name, regularity, regular and index, and forwards everything
        /// else unchanged to the main constructor.
        /// </summary>
        public KnobGenericAssignerFunction(String name,
                                           AssignerRegularity regularity,
                                           int regular,
                                           int index,
                                           DisplayAs displayAs,
                                           IReadOnlyList<string> legends,
                                           RealGenericFunction genFunc,
                                           bool inverted = DefaultInverted,
                                           ScaleType scale = DefaultScaleType,
                                           double accelerateBelow = Double.NaN,
                                           double accelerateAbove = Double.NaN,
                                           double travelMultiplier = DefaultTravelMultiplier,
                                           DisplayUnits displayUnits = DisplayUnits.Value,
                                           LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour,
                                           bool infiniteRotation = DefaultInfiniteRotation,
                                           bool topDownVerticalTravel = DefaultTopDownVerticalTravel,
                                           double skew = DefaultSkew) :
            this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation, topDownVerticalTravel, skew)
        {

        }

        /// <summary>
        /// Returns the cached object for this combination, creating and storing it on first
        /// request. Lookup and insert happen inside one lock, so two callers with the same key
        /// always receive the same object.
        /// </summary>
        private static ExtraProperties GetDefaultExtraProperties(double travelMultiplier, ScaleType scale, LinkBehaviour linkingBehaviour)
        {
            ExtraProperties ret;
            lock (s_defaultExtraPropertiesLock)
            {
                var lookup = new TravelMultiplierScaleAndLinking(travelMultiplier,
                                                                 scale,
                                                                 linkingBehaviour);

                if (!s_defaultExtraProperties.TryGetValue(lookup,
                                                          out ret))
                {
                    // Named arguments leave every other setting at its default, matching the
                    // condition under which the constructor calls this method.
                    ret = new ExtraProperties(travelMultiplier: travelMultiplier,
                                              scale: scale,
                                              linkingBehaviour: linkingBehaviour);
                    s_defaultExtraProperties.Add(lookup,
                                                 ret);
                }
            }

            return ret;
        }

        /// <summary>
        /// Clamps the linked raw input to the function's grouped range. Example: with GroupedMin 0
        /// and GroupedMax 10, input 12 gives 10, input -3 gives 0, and input 4 returns the incoming
        /// object itself. A non-real input, or a generic function that is not a
        /// RealGenericFunction, throws after logging.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
                                                      ValueEventArgs currentUngroupedValue,
                                                      ValueEventArgs linkedRawInputVal,
                                                      out bool ignoreAction)
        {
            ignoreAction = false;
            var linkedRawInputValAsRealValue = linkedRawInputVal as RealValueEventArgs;
            if (linkedRawInputValAsRealValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   0,
                                   "linkedRawInputVal is not a RealValueEventArgs");
                s_trace.TraceEvent(TraceEventType.Error,
                                   0,
                                   "StackTrace:\n{0}",
                                   Environment.StackTrace);
                // The stack trace is logged first, so the calling path is recorded even if a
                // caller catches this exception.
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal),
                                                      linkedRawInputVal,
                                                      "linkedRawInputVal is not a RealValueEventArgs");
            }

            var genericFuncAsReal = GenericFunction as RealGenericFunction;
            if (genericFuncAsReal == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   0,
                                   "genericFunc isn't a RealGenericFunction - Not limiting range");
                throw new InvalidOperationException("genericFunc isn't a RealGenericFunction");
            }

            double targetValue;
            RealValueEventArgs clampedInput = null;
            var actualValue = linkedRawInputValAsRealValue.RealValue;
            // NaN cannot be clamped. The action is flagged as ignored, GroupedMin is returned so
            // the result is still a number, and an assert fires.
            if (Double.IsNaN(actualValue))
            {
                ignoreAction = true;
                targetValue = genericFuncAsReal.GroupedMin;
                PriroraAssert.Assert(false,
                                 "KnobGenericAssignerFunction.AssignerAction: linkedRawInputVal contains NaN.");
            }
            else if (actualValue > genericFuncAsReal.GroupedMax)
            {
                targetValue = genericFuncAsReal.GroupedMax;
            }
            else if (actualValue < genericFuncAsReal.GroupedMin)
            {
                targetValue = genericFuncAsReal.GroupedMin;
            }
            else
            {
                targetValue = actualValue;
                clampedInput = linkedRawInputValAsRealValue;
            }

            // An in-range input is returned as the same object; otherwise a value object is
            // obtained for the clamped target.
            return (
                       clampedInput ??
                       RealValueEventArgs.GetRealValueEventArgs(targetValue)
                   );
        }


        /// <summary>
        /// Pairs this function's display value with its current value in one
        /// DisplayRealValueEventArgs. If either is not a RealValueEventArgs, both types are logged
        /// and the display value is returned unchanged.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            ValueEventArgs outputValue;

            var currentDisplayValueAsRealValue = currentDisplayVal as RealValueEventArgs;
            var currentValAsRealValue = currentVal as RealValueEventArgs;
            if (currentDisplayValueAsRealValue == null ||
                currentValAsRealValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                                   0,
                                   "ConvertToOutput called, but value isn't RealValueEventArgs {0} {1}",
                                   currentDisplayVal.GetType(),
                                   currentVal.GetType());
                outputValue = currentDisplayVal;
            }
            else
            {
                outputValue = DisplayRealValueEventArgs.GetDisplayRealValueEventArgs(currentDisplayValueAsRealValue.RealValue,
                                                                                     currentValAsRealValue.RealValue);
            }

            return outputValue;
        }

        /// <summary>
        /// Reuses PrepareData when it is already a RealPrepareEventArgs, for example one a subclass
        /// put there first, and otherwise replaces it. It then copies the grouped travel range, the
        /// scaled range and the knob settings before the base class runs.
        /// </summary>
        protected override void CollatePrepareData()
        {
            var realPrepare = PrepareData as RealPrepareEventArgs;
            if (realPrepare == null)
            {
                realPrepare = new RealPrepareEventArgs();
                PrepareData = realPrepare;
            }

            // These casts throw InvalidCastException when GenericFunction is not a
            // RealGenericFunction; nothing is logged first, unlike in AssignerAction.
            realPrepare.TravelMin = ((RealGenericFunction)GenericFunction).GroupedMin;
            realPrepare.TravelMax = ((RealGenericFunction)GenericFunction).GroupedMax;
            realPrepare.TravelMultiplier = TravelMultiplier;
            realPrepare.TravelInverted = Inverted;
            realPrepare.MappingScale = Scale;
            realPrepare.AccelerateBelow = AccelerateBelow;
            realPrepare.AccelerateAbove = AccelerateAbove;
            realPrepare.ScaledMin = ((RealGenericFunction)GenericFunction).MinScaledValue;
            realPrepare.ScaledMax = ((RealGenericFunction)GenericFunction).MaxScaledValue;
            realPrepare.InfiniteRotation = InfiniteRotation;
            realPrepare.TopDownVerticalTravel = TopDownVerticalTravel;
            realPrepare.Skew = Skew;

            // The base runs last, so it sees a fully filled object.
            base.CollatePrepareData();
        }

        /// <summary>
        /// Works out this knob's new value when a linked input knob moves from a previous to a new
        /// display value. A raw input marked Force is passed through as is. Otherwise the linking
        /// behaviour turns the input's change into a change of this function's current display
        /// value, with optional wrap-around. If a value is not real, this logs and returns the
        /// input's new display value.
        /// </summary>
        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
                                                              ValueEventArgs inputFunctionNewDisplayValue,
                                                              ValueEventArgs inputFunctionNewUngroupedValue,
                                                              ValueEventArgs rawInputValue)
        {
            // Default result, kept when the Force path is not taken and any of the three values
            // fails to be real.
            ValueEventArgs linked = inputFunctionNewDisplayValue;

            var inputRealRawValue = rawInputValue as InputRealValueEventArgs;
            if (inputRealRawValue != null &&
                inputRealRawValue.LinkingMode == RealValueLinkingMode.Force)
            {
                linked = rawInputValue;
            }
            else
            {
                var beforeAsReal = inputFunctionPreviousDisplayValue as RealValueEventArgs;
                var afterAsReal = inputFunctionNewDisplayValue as RealValueEventArgs;
                var genFuncAsReal = GenericFunction.CurrentDisplayValue as RealValueEventArgs;
                if (beforeAsReal == null ||
                    afterAsReal == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                                       0,
                                       "GetLinkedInputValue called, but value isn't RealValueEventArgs {0} {1}.",
                                       inputFunctionPreviousDisplayValue.GetType(),
                                       inputFunctionNewDisplayValue.GetType());
                }
                else if (genFuncAsReal == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error,
                                       0,
                                       "GetLinkedInputValue called but function's value isn't RealValueEventArgs {0}.",
                                       GenericFunction.CurrentDisplayValue.GetType());
                }
                else
                {
                    var inputFunctionPreviousDisplayValueAsReal = beforeAsReal.RealValue;
                    var inputFunctionNewDisplayValueAsReal = afterAsReal.RealValue;
                    var genericFunctionCurrentDisplayValueAsReal = genFuncAsReal.RealValue;
                    double resultVal;

                    LinkBehaviour linkingBehaviourToUse = LinkingBehaviour;
                    // Auto is resolved on every call from the function's current grouping, so a
                    // change of grouping changes the behaviour without touching this knob.
                    if (linkingBehaviourToUse == LinkBehaviour.Auto)
                    {
                        if (GenericFunction.GenericGrouping is FactorRelativeMasterSlaveGenericGrouping)
                        {
                            linkingBehaviourToUse = LinkBehaviour.Factor;
                        }
                        else
                        {
                            linkingBehaviourToUse = LinkBehaviour.Offset;
                        }
                    }

                    if (linkingBehaviourToUse == LinkBehaviour.Locked)
                    {
                        // This knob value must be identical to the input knobs value.
                        resultVal = inputFunctionNewDisplayValueAsReal;
                    }
                    else if (linkingBehaviourToUse == LinkBehaviour.Factor)
                    {
                        PriroraAssert.Assert(inputFunctionPreviousDisplayValueAsReal != 0);
                        if (inputFunctionNewDisplayValueAsReal == 0 &&
                            inputFunctionPreviousDisplayValueAsReal == 0)
                        {
                            // Don't let the knob value get out of sync when both are 0 (otherwise
                            // divide by 0 causes instability - any change after this will resync.
                            resultVal = genericFunctionCurrentDisplayValueAsReal;
                        }
                        else
                        {
                            // Example: this function at 4 and the input moving from 2 to 3 give 4
                            // * (3 / 2) = 6.
                            resultVal = (genericFunctionCurrentDisplayValueAsReal *
                                         (inputFunctionNewDisplayValueAsReal / inputFunctionPreviousDisplayValueAsReal));
                        }
                    }
                    else
                    {
                        PriroraAssert.Assert(linkingBehaviourToUse == LinkBehaviour.Offset);
                        // Example: this function at 4 and the input moving from 2 to 3 give 4 + (3
                        // - 2) = 5.
                        resultVal = (genericFunctionCurrentDisplayValueAsReal +
                                     (inputFunctionNewDisplayValueAsReal - inputFunctionPreviousDisplayValueAsReal));
                    }

                    // With infinite rotation, a result past either end of the grouped range is
                    // wrapped by taking its offset from the minimum modulo the span. For example,
                    // GroupedMin 0 and GroupedMax 360 turn 370 into PositiveMod(370, 360) + 0 =
                    // 10. Results inside the range, including exactly the minimum or maximum, are
                    // left unchanged.
                    if (InfiniteRotation)
                    {
                        var genericFunctionAsReal = GenericFunction as RealGenericFunction;
                        if (genericFunctionAsReal != null)
                        {
                            var functionMin = genericFunctionAsReal.GroupedMin;
                            var functionMax = genericFunctionAsReal.GroupedMax;
                            if (resultVal < functionMin ||
                                resultVal > functionMax)
                            {
                                resultVal = (
                                                UtilsLib.Maths.ModMathsUtils.PositiveMod(resultVal - functionMin,
                                                                                         functionMax - functionMin) +
                                                functionMin
                                            );
                            }
                        }
                    }

                    // The computed number, wrapped or not, is returned as a new value object in
                    // place of the input's display value.
                    linked = RealValueEventArgs.GetRealValueEventArgs(resultVal);
                }
            }

            return linked;
        }
    }
}
