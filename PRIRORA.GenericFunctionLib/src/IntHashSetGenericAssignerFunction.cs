/*
 * Passes an integer-hash-set raw input through unchanged as the assigner's value, shown as an
 * IntHashSet in text units. AssignerAction accepts only an IntHashSetValueEventArgs. Any other
 * input type is traced with its actual type and the current stack trace, then rejected with
 * ArgumentOutOfRangeException. ignoreAction is always false.
 */
namespace PRIRORA.GenericFunctionLib
{
    using System;
    using NetworkTypes;
    using Severity;

    public class IntHashSetGenericAssignerFunction : GenericAssignerFunction
    {
        #region Static Fields 
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("IntHashSetGenericAssignerFunction");
        #endregion Static Fields 

        #region Constructors 
        public IntHashSetGenericAssignerFunction(FunctionId functionId, string[] legends, IntHashSetGenericFunction genFunc)
            :
                base(functionId, DisplayAs.IntHashSet, legends, genFunc, DisplayUnits.Text)
        {
        }

        /// <summary>
        /// Convenience constructor that builds the FunctionId from name, regularity, regular and
        /// index.
        /// </summary>
        public IntHashSetGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, IntHashSetGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }
        #endregion Constructors 

        #region Methods 
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            ValueEventArgs retVal;
            IntHashSetValueEventArgs tvea = linkedRawInputVal as IntHashSetValueEventArgs;
            if (tvea == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not an IntHashSetValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                // The stack trace is logged so the log shows which caller passed the wrong type.
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException("linkedRawInputVal", "not an IntHashSetValueEventArgs");
            }

            // The same set object that was received is returned, not a copy.
            retVal = tvea; 
            return retVal;
        }
        #endregion Methods 
    }
}
