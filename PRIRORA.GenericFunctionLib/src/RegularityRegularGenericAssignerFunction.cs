/*
 * Passes a regularity and regular pair through as a new value object, and rejects any other input
 * type with a trace and an exception. Also fills the prepare data with the regularities that the
 * underlying function accepts.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Implement a generic assigner function that notifies regularity/regular (ie what's the active assigner activity in the group on
    /// the console - otherwise described as the space-mode on/off)
    /// </summary>
    public class RegularityRegularGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// One trace source shared by all instances.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RegularityRegularGenericAssignerFunction");


        public RegularityRegularGenericAssignerFunction([NotNull] FunctionId functionId, [NotNull] [ItemNotNull] string[] legends, [NotNull] RegularityRegularGenericFunction genFunc,
            DisplayAs displayAs = DisplayAs.QuestionMark)
            : base(functionId, displayAs, legends, genFunc, DisplayUnits.NoUnits)
        {
        }


        public RegularityRegularGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, [NotNull] [ItemNotNull] string[] legends, [NotNull] RegularityRegularGenericFunction genFunc,
            DisplayAs displayAs = DisplayAs.QuestionMark)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs)
        {
        }


        public override ValueEventArgs AssignerAction([NotNull] ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            // Any other input type is logged together with the current stack trace, then raises
            // ArgumentOutOfRangeException.
            if ((linkedRawInputVal as RegularityRegularValueEventArgs) == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not an RegularityRegularValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);

                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a RegularityRegularValueEventArgs");
            }

            var reg = ((RegularityRegularValueEventArgs) linkedRawInputVal).Regularity;
            var regl = ((RegularityRegularValueEventArgs) linkedRawInputVal).Regular;
            // Returns a fresh object holding the same two fields, not the input instance.
            return new RegularityRegularValueEventArgs(reg, regl);
        }




        /// <summary>
        /// Creates RegularityRegularPrepareEventArgs when there is no prepare data yet, and sets
        /// ValidRegularities before the base collation runs.
        /// </summary>
        protected override void CollatePrepareData()
        {
            // First, let's get the global data out of our holder object
            if (PrepareData == null) PrepareData = new RegularityRegularPrepareEventArgs();
            var regularityPrepareData = PrepareData as RegularityRegularPrepareEventArgs;
            var fn = GenericFunction as RegularityRegularGenericFunction;
            regularityPrepareData.ValidRegularities = fn.ValidRegularities;

            base.CollatePrepareData();
        }
    }
}
