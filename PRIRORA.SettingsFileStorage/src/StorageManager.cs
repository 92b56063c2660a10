/*
 * Turns each request into an operation object, queues it, and later runs the operation's action
 * against the registry of that name. It records the returned path or the error message on the
 * operation. Registries are created by GetOrAddRegistry and looked up by name in Execute. The
 * dictionary is shared by callers and the queue thread, so both reach it only under its lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SettingsFileStorage
{
    /// <summary>
    /// Runs file operations on the client registries, one at a time on its own thread. The caller
    /// of RequestOperation may wait on the operation's CompletionNotifier and then read its
    /// result; every result is also raised as OperationCompleted.
    /// </summary>
    public class StorageManager : Singleton<StorageManager>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(StorageManager));

        private readonly Dictionary<string, StorageClientRegistry> m_registries = new Dictionary<string, StorageClientRegistry>();
        private readonly PcDataQueue<ClientRegistryOperation> m_queue;

        private StorageManager()
        {
            m_queue = new PcDataQueue<ClientRegistryOperation>("Storage Operations", s_trace, Execute, ThreadPriority.Normal);
        }

        public event EventHandler<ClientRegistryOperationResultEventArgs> OperationCompleted;

        /// <summary>
        /// The registry of that name, made with that file when there is none yet.
        /// </summary>
        public StorageClientRegistry GetOrAddRegistry(string name, string filePath)
        {
            lock (m_registries)
            {
                if (!m_registries.TryGetValue(name, out var registry))
                {
                    // A later call with the same name returns the first registry and ignores its
                    // filePath: after ("A", "a.xml") then ("A", "b.xml"), FilePath stays "a.xml".
                    m_registries.Add(name, registry = new StorageClientRegistry(name, filePath));
                }

                return registry;
            }
        }

        public ClientRegistryOperation RequestOperation(string registryName, FileOperation operation, string path = null)
        {
            var clientRegistryOperation = new ClientRegistryOperation(registryName, operation, path);
            // Returns before the operation runs. Its result fields are only meaningful after
            // CompletionNotifier is set.
            m_queue.Enqueue(clientRegistryOperation);
            return clientRegistryOperation;
        }

        private void Execute(ClientRegistryOperation operation)
        {
            try
            {
                StorageClientRegistry registry;
                lock (m_registries)
                {
                    m_registries.TryGetValue(operation.RegistryName, out registry);
                }

                if (registry == null)
                {
                    // An unknown name becomes an error on the operation, through the catch below,
                    // rather than leaving Execute.
                    throw new InvalidOperationException($"No storage called \"{operation.RegistryName}\"");
                }

                operation.ResultPathInfoStr = operation.OperationAction.Execute(registry, operation.Path);
            }
            catch (Exception e)
            {
                // On any failure, including the action's own, ResultPathInfoStr is not assigned
                // here and only the message is stored. The full exception goes to the trace.
                operation.ErrorStr = e.Message;
                s_trace.TraceEvent(TraceEventType.Error, 0, "{0} of {1} failed: {2}", operation.Operation, operation.RegistryName, e);
            }

            // Signalled before the event is raised, so a waiting caller may resume while
            // OperationCompleted handlers still run.
            operation.CompletionNotifier.Set();
            OperationCompleted?.Invoke(this, new ClientRegistryOperationResultEventArgs(operation.RegistryName, operation.Operation, operation.Path,
                operation.ResultPathInfoStr, operation.ErrorStr));
        }
    }
}
