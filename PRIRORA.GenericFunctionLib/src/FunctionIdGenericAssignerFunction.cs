/*
 * Passes a function-id raw input through unchanged as the assigner's value, shown as a function id
 * in text units. AssignerAction accepts only a FunctionIdValueEventArgs. Any other input type is
 * traced with its actual type and rejected with ArgumentOutOfRangeException. ignoreAction is
 * always false.
 */
namespace PRIRORA.GenericFunctionLib
{
    using System;
    using Severity;
    using NetworkTypes;

    public class FunctionIdGenericAssignerFunction : GenericAssignerFunction
    {
        #region Static Fields 
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FunctionIdGenericAssignerFunction");
        #endregion Static Fields 

        #region Constructors 
        public FunctionIdGenericAssignerFunction(FunctionId functionId, string[] legends, FunctionIdGenericFunction genFunc)
            :
                base(functionId, DisplayAs.FunctionId, legends, genFunc, DisplayUnits.Text)
        {
        }

        /// <summary>
        /// Convenience constructor that builds the FunctionId from name, regularity, regular and
        /// index.
        /// </summary>
        public FunctionIdGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, FunctionIdGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }
        #endregion Constructors 

        #region Methods 
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            ValueEventArgs retVal;
            // The cast result serves both as the type test and as the value returned.
            FunctionIdValueEventArgs tvea = linkedRawInputVal as FunctionIdValueEventArgs;
            if (tvea == null)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not an FunctionIdValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException("linkedRawInputVal", "not a FunctionIdValueEventArgs");
            }

            // The incoming instance itself becomes the new value; nothing is copied or converted.
            retVal = tvea;
            return retVal;
        }
        #endregion Methods 
    }
}
