using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function for a knob (axis assigner) - where there is a restriction on the range of traversal of the function
    /// Could happen, for example, if the function output was the sequence [0, 6, 7, 8, 9, 10].
    /// This is useful for things like a labelled 10 position switch (0-9) or a five-point stepped switch (0 - 5) etc
    /// </summary>
    public class RestrictedInputKnobGenericAssignerFunction : KnobGenericAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RestrictedInputKnobGenericAssignerFunction");

        [NotNull] private readonly RestrictedInputIntRealGenericFunction m_restrictedInputIntRealGenericFunction;

        public RestrictedInputKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, [NotNull, ItemNotNull] string[] legends,
            [NotNull] RestrictedInputIntRealGenericFunction genFunc,
            bool inverted = false,
            ScaleType scale = ScaleType.Cliffs,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.NoUnits,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto)
            : base(functionId, displayAs, legends, genFunc,
                inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour, false)
        {
            m_restrictedInputIntRealGenericFunction = genFunc;
        }

        public RestrictedInputKnobGenericAssignerFunction(
            string name, AssignerRegularity regularity, int regular, int index, 
            DisplayAs displayAs, [NotNull, ItemNotNull] string[] legends,
            [NotNull] RestrictedInputIntRealGenericFunction genFunc,
            bool inverted = false,
            ScaleType scale = ScaleType.Cliffs,
            double accelerateBelow = double.NaN,
            double accelerateAbove = double.NaN,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.NoUnits,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto)
            : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc,
                inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits, linkingBehaviour)
        {
        }

        protected override void CollatePrepareData()
        {
            // The prepare data is created or replaced with the restricted type before the valid
            // values are set. The base collation runs afterwards, so it sees the populated object.
            var prep = PrepareData as RestrictedRealPrepareEventArgs;
            if (prep == null)
            {
                prep = new RestrictedRealPrepareEventArgs();
                PrepareData = prep;
            }
            if (m_restrictedInputIntRealGenericFunction != null)
            {
                prep.ValidValues = m_restrictedInputIntRealGenericFunction.ValidInputValues;
            }

            base.CollatePrepareData();
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {

            var baseResult = base.AssignerAction(currentDisplayValue, currentUngroupedValue,
            linkedRawInputVal, out ignoreAction);
            // A non-real result is returned unchanged and the restriction is not applied.
            if (!(baseResult is RealValueEventArgs r))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Invalid ValueEventArgs.");
                return baseResult;
            }
            var valList = m_restrictedInputIntRealGenericFunction.ValidInputValues;
            // In theory we ought to raise an exception here, but instead, I have decided that this is sufficiently unlikely to be a problem
            // that logically my only three options are to set ignoreAction or raise an exception
            // Or clear the centre dot.
            // At this point the centre dot is showing what we want it to show - the knob is scrolling but there is
            // no good value to set, the scroll dot is showing our intended value - so I will just ignore the action
            if (valList != null)
            {
                // Positions not in the valid list are ignored, and an ignore already set by the
                // base is kept. The comparison is exact, so the base result must equal a listed
                // value exactly. A null list means no restriction.
                ignoreAction = ignoreAction || !valList.Contains(r.RealValue);
            }
            // The value is returned even when it is ignored, so the caller still receives the
            // attempted position.
            return r;
        }
    }
}
