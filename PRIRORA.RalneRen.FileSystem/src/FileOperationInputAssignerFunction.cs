/*
 * Forwards file operation requests arriving as assigner input to the handler supplied at
 * construction. Input accepts only FileOperationRequestValueEventArgs and passes its Request to
 * FileOperationsHandler.HandleRequest; any other event type is traced as an error and dropped
 * without throwing.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.FileSystem
{
    public class FileOperationInputAssignerFunction : DisableableAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace =
                new SeverityTraceSource(nameof(FileOperationInputAssignerFunction));

        private readonly FileOperationsHandler m_fileOperationsHandler;


        public FileOperationInputAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                FileOperationsHandler handler)
                : base(name, regularity, regular, index)
        {
            // Input uses the handler without a null check, so a null handler must be rejected
            // here.
            PriroraAssert.Assert(handler != null);
            m_fileOperationsHandler = handler;
        }


        protected internal override void Input(ValueEventArgs e)
        {
            FileOperationRequestValueEventArgs evt = e as FileOperationRequestValueEventArgs;
            if (evt != null)
            {
                // An exception from processing is traced by HandleRequest and then escapes from
                // Input.
                m_fileOperationsHandler.HandleRequest(evt.Request);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Incorrect Input type.");
            }
        }
    }
}
