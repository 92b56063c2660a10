/*
 * Wraps a subclass's request processing in HandleRequest, which calls the abstract
 * DoProcessRequest and, on any exception, writes it to the trace as an error before rethrowing it.
 */
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.Severity;

namespace PRIRORA.RalneRen.FileSystem
{
    public abstract class FileOperationsHandler
    {
        protected static readonly SeverityTraceSource s_trace =
                new SeverityTraceSource(nameof(FileOperationsHandler));

        protected abstract void DoProcessRequest(FileOperationRequest request);


        public void HandleRequest(FileOperationRequest request)
        {
            try
            {
                DoProcessRequest(request);
            }
            catch (System.Exception e)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "HandleRequest: failed with exception: {0}",
                        e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
    }
}
