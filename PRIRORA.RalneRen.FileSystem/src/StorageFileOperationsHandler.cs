using System.Diagnostics;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.SettingsFileStorage;

namespace PRIRORA.RalneRen.FileSystem
{
    /// <summary>
    /// Hands each request to the storage manager and waits for it to finish; a failure is traced
    /// with its reason.
    /// </summary>
    public class StorageFileOperationsHandler : FileOperationsHandler
    {
        protected override void DoProcessRequest(FileOperationRequest request)
        {
            var operation = StorageManager.Instance.RequestOperation(request.RegistryName, request.Operation, request.Path);
            operation.CompletionNotifier.WaitOne();
            if (operation.FinishedWithError())
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "{0} failed: {1}", request, operation.ErrorStr);
            }
        }
    }
}
