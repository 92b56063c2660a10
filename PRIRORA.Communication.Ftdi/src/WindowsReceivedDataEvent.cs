using System.Threading;
using PRIRORA.ValdaRio;
using PRIRORA.UtilsLib;
using SafeHandle = System.Runtime.InteropServices.SafeHandle;


namespace PRIRORA.Communication.Ftdi
{
    /// <summary>
    /// A concrete window specific implemenation that encapsulates the core
    /// AutoResetEvent underpinnings of the ReceivedDataEvent class.
    /// </summary>
    internal class WindowsReceivedDataEvent : DisposableObject, IReceivedDataEvent
    {
        private readonly AutoResetEvent m_autoResetEvent;

        /// <summary>
        /// The underlying AutoResetEvent object point at.
        /// </summary>
        public SafeHandle SafeHandle
        {
            // Exposes the wait handle owned by the AutoResetEvent; it becomes unusable once this
            // object is disposed.
            get { return m_autoResetEvent.SafeWaitHandle; }
        }


        /// <summary>
        /// Create a new instance of AutoResetEvent.
        /// </summary>
        /// <param name="initialState"></param>
        public WindowsReceivedDataEvent(bool initialState)
        {
            m_autoResetEvent = new AutoResetEvent(initialState);
        }


        /// <summary>
        /// Set the event.
        /// </summary>
        public void SetEvent()
        {
            m_autoResetEvent.Set();
        }


        /// <summary>
        /// Wait/block for event.
        /// </summary>
        /// <param name="timeoutMs"></param>
        public void WaitOne(int timeoutMs)
        {
            // The return value is discarded, so callers cannot tell a signal from a timeout; a
            // timeout of -1 waits indefinitely.
            m_autoResetEvent.WaitOne(timeoutMs);
        }


        /// <summary>
        /// Reset the event.
        /// </summary>
        public void Reset()
        {
            m_autoResetEvent.Reset();
        }


        /// <summary>
        /// Dispose/free the underlying event.
        /// </summary>
        /// <param name="canDisposeManagedResources"></param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only the explicit Dispose path releases the AutoResetEvent; the finalizer path
                // leaves it to its own finalization.
                if (!canDisposeManagedResources)
                {
                    return;
                }

                m_autoResetEvent.Dispose();
            }
            finally
            {
                // Always reached, so the base class records disposal even if disposing the event
                // throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
