/*
 * Passes a format-id-list raw input through unchanged as the assigner's value, shown as a
 * format-id list in text units. AssignerAction accepts only a FormatIdListValueEventArgs. Any
 * other input type is traced and rejected with ArgumentOutOfRangeException. ignoreAction is always
 * false.
 */
namespace PRIRORA.GenericFunctionLib
{
    using System;
    using System.Collections.Generic;
    using NetworkTypes;
    using Severity;

    public class FormatIdListGenericAssignerFunction : GenericAssignerFunction
    {
        #region Static Fields 
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FormatIdListGenericAssignerFunction");
        #endregion Static Fields 

        #region Constructors 
        public FormatIdListGenericAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, FormatIdListGenericFunction genFunc)
            :
                base(functionId, DisplayAs.FormatIdList, legends, genFunc, DisplayUnits.Text)
        {
        }

        /// <summary>
        /// Convenience constructor that builds the FunctionId from name, regularity, regular and
        /// index.
        /// </summary>
        public FormatIdListGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, IReadOnlyList<string> legends, FormatIdListGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }
        #endregion Constructors 

        #region Methods 
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            ValueEventArgs newValue;
            // Only the type is tested; the list contents are not inspected here.
            if (!(linkedRawInputVal is FormatIdListValueEventArgs))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not a FormatIdListValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException("linkedRawInputVal", "not a FormatIdListValueEventArgs");
            }

            // The very instance received is returned, not a copy.
            newValue = linkedRawInputVal;
            return newValue;
        }
        #endregion Methods 
    }
}
