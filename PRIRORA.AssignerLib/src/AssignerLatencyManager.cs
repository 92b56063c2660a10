/*
 * Switches GCSettings.LatencyMode between SustainedLowLatency and Interactive. In Normal mode,
 * each LowLatency call sets low latency and re-arms a one-shot timer. When the timer fires with
 * the mode still Normal, it returns to Interactive. SetAssignerLatencyMode applies a mode at once:
 * Low keeps low latency, while Normal and Off set Interactive. All state is under m_lock, shared
 * with the timer callback.
 */
using System;
using System.Runtime;
using System.Threading;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Runs the garbage collector in sustained low latency mode while input is arriving (for
    /// LowLatencyPeriodMs after the last input, in Normal mode), and interactively otherwise.
    /// </summary>
    public class AssignerLatencyManager : IAssignerLatencyManager
    {
        public const int LowLatencyPeriodMs = 1000;

        private readonly object m_lock = new object();
        private readonly Timer m_timer;
        private AssignerLatencyMode m_mode = AssignerLatencyMode.Normal;
        private string m_lastRequester;
        private long m_requestCount;

        public AssignerLatencyManager()
        {
            // Created with no due time, so it never fires until LowLatency arms it.
            m_timer = new Timer(_ =>
            {
                lock (m_lock)
                {
                    if (m_mode == AssignerLatencyMode.Normal)
                    {
                        ApplyGcMode(false);
                    }
                }
            });
        }

        public void LowLatency(string requester)
        {
            lock (m_lock)
            {
                m_lastRequester = requester;
                // Requests are counted in every mode, but only Normal changes the GC mode.
                m_requestCount++;
                if (m_mode == AssignerLatencyMode.Normal)
                {
                    ApplyGcMode(true);
                    // Each request pushes the deadline back: requests at 0 and 700 ms keep low
                    // latency until 1700 ms.
                    m_timer.Change(LowLatencyPeriodMs, Timeout.Infinite);
                }
            }
        }

        public void SetAssignerLatencyMode(AssignerLatencyMode latencyMode)
        {
            lock (m_lock)
            {
                m_mode = latencyMode;
                // Choosing Normal sets Interactive straight away. Low latency comes back on the
                // next request.
                ApplyGcMode(latencyMode == AssignerLatencyMode.Low);
            }
        }

        public AssignerLatencyMode GetAssignerLatencyMode()
        {
            lock (m_lock)
            {
                return m_mode;
            }
        }

        public void Show(string preamble)
        {
            lock (m_lock)
            {
                Console.WriteLine($"{preamble}Latency mode [{m_mode}], GC latency mode [{GCSettings.LatencyMode}]");
                Console.WriteLine($"{preamble}Low latency requests [{m_requestCount}], last from [{m_lastRequester ?? "nobody"}]");
            }
        }

        private void ApplyGcMode(bool lowLatency)
        {
            GCSettings.LatencyMode = lowLatency ? GCLatencyMode.SustainedLowLatency : GCLatencyMode.Interactive;
        }
    }
}
