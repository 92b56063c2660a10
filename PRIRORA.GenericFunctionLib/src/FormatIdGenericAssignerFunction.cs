/*
 * Passes a format-id raw input through unchanged as the assigner's value, shown as a format id in
 * text units. AssignerAction accepts only a FormatIdValueEventArgs. Anything else is traced with
 * its actual type and rejected with ArgumentOutOfRangeException. ignoreAction is always false.
 */
namespace PRIRORA.GenericFunctionLib
{
    using System;
    using System.Collections.Generic;
    using NetworkTypes;
    using Severity;

    public class FormatIdGenericAssignerFunction : GenericAssignerFunction
    {
        #region Static Fields 
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FormatIdGenericAssignerFunction");
        #endregion Static Fields 

        #region Constructors 
        public FormatIdGenericAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, FormatIdGenericFunction genFunc)
            :
                base(functionId, DisplayAs.FormatId, legends, genFunc, DisplayUnits.Text)
        {
        }

        /// <summary>
        /// Convenience constructor that builds the FunctionId from name, regularity, regular and
        /// index.
        /// </summary>
        public FormatIdGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, IReadOnlyList<string> legends, FormatIdGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }
        #endregion Constructors 

        #region Methods 
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            ValueEventArgs newValue;

            // The type is only tested and never cast, because the value is returned as is.
            if (!(linkedRawInputVal is FormatIdValueEventArgs))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not a FormatIdValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException("linkedRawInputVal", "not a FormatIdValueEventArgs");
            }

            // The returned value is the same object that was received, not a copy.
            newValue = linkedRawInputVal;
            return newValue;
        }
        #endregion Methods 
    }
}
