/*
 * Turns an enum raw input of type TEnum into the assigner's value, and publishes the generic
 * function's valid enum entries in the prepare data. AssignerAction checks the input type and
 * rebuilds the value from its enum member. CollatePrepareData creates or reuses the prepare data,
 * fills in the valid entries and then hands off to the base collation. Type mismatches are traced
 * and thrown.
 */
namespace PRIRORA.GenericFunctionLib
{
    using System;
    using System.Collections.Generic;
    using NetworkTypes;
    using Severity;

    /// <summary>
    /// This sits outside the generic class because a static field in a generic type exists once per
    /// closed TEnum; here every instantiation shares one trace source.
    /// </summary>
    internal static class EnumGenericAssignerFunctionTrace
    {
        public static SeverityTraceSource s_trace = new SeverityTraceSource("EnumGenericAssignerFunction");
    }

    public class EnumGenericAssignerFunction<TEnum> : GenericAssignerFunction
        where TEnum : struct
    {
        #region Constructors 
        /// <summary>
        /// displayAs defaults to DisplayAs.Enum and can be overridden, while the display units are
        /// always text.
        /// </summary>
        public EnumGenericAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.Enum)
            : base(functionId, displayAs, legends, genFunc, DisplayUnits.Text)
        {
        }

        public EnumGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, IReadOnlyList<string> legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.Enum)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs)
        {
        }
        #endregion Constructors 

        #region Methods 
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            ValueEventArgs retVal;
            EnumValueEventArgs<TEnum> tvea = linkedRawInputVal as EnumValueEventArgs<TEnum>;
            if (tvea == null)
            {
                // On a mismatch the actual input type and TEnum are both logged, along with the
                // current stack trace, before the throw.
                EnumGenericAssignerFunctionTrace.s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not an EnumValueEventArgs, it is {0}, TEnum is {1}", linkedRawInputVal.GetType(), typeof(TEnum));
                EnumGenericAssignerFunctionTrace.s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                throw new ArgumentOutOfRangeException("linkedRawInputVal", "not an EnumValueEventArgs");
            }

            // The result comes from the GetEnumValueEventArgs factory for the enum member, not
            // from the incoming instance.
            retVal = EnumValueEventArgs<TEnum>.GetEnumValueEventArgs(tvea.EnumValue);

            return retVal;
        }

        protected override void CollatePrepareData()
        {
            EnumPrepareEventArgs<TEnum> epea;
            EnumGenericFunction<TEnum> e;

            if (PrepareData == null)
            {
                // Created only when absent, so repeated collations reuse the same prepare-data
                // object.
                PrepareData = new EnumPrepareEventArgs<TEnum>();
            }

            epea = PrepareData as EnumPrepareEventArgs<TEnum>;
            // The constructors accept only an EnumGenericFunction<TEnum> as genFunc, and that is
            // the type this cast relies on.
            e = GenericFunction as EnumGenericFunction<TEnum>;
            epea.ValidEnumEntries = e.ValidEntries;

            base.CollatePrepareData();
        }
        #endregion Methods 
    }
}
