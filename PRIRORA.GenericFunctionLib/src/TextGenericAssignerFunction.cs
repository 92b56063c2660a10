using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A generic assigner function for a function that sends a text value to the console - for example, live on-air -
    /// with string and digital hold keys that send a string value to Alert's scribble display
    /// </summary>
    public class TextGenericAssignerFunction : GenericAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TextGenericAssignerFunction");

        public TextGenericAssignerFunction(FunctionId functionId, [NotNull, ItemCanBeNull] IReadOnlyList<string> legends, [NotNull] TextGenericFunction genFunc)
            : base(
                functionId, DisplayAs.Text, legends, genFunc
#if UNITY
                , DisplayUnits.NoUnits
#endif
                )
        {
        }


        public TextGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, [NotNull, ItemCanBeNull] IReadOnlyList<string> legends, [NotNull] TextGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc)
        {
        }


        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            if (!(linkedRawInputVal is TextValueEventArgs t))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "linkedRawInputVal is not a TextValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a TextValueEventArgs");
            }

            return t;
        }
    }
}
