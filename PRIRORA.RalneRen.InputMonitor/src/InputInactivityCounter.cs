using System;
using System.Threading;

namespace PRIRORA.RalneRen.InputMonitor
{
    /// <summary>
    /// Measures the time since the last input from the surface. Each input resets it and raises
    /// InputReceived.
    /// </summary>
    public class InputInactivityCounter
    {
        private long m_lastInputTicks = Environment.TickCount64;

        public event EventHandler InputReceived;

        public TimeSpan InactiveFor => TimeSpan.FromMilliseconds(Environment.TickCount64 - Interlocked.Read(ref m_lastInputTicks));

        public void ResetInactivityCount()
        {
            Interlocked.Exchange(ref m_lastInputTicks, Environment.TickCount64);
            InputReceived?.Invoke(this, EventArgs.Empty);
        }
    }
}
