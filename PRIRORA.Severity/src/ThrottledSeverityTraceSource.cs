/*
 * Gates events on the throttler: the constructor puts a ThrottleFilter on the listeners present
 * then (the shared-output listener the base added), which checks it before writing each event.
 * Begin writes directly, so it is not throttled.
 */
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.Severity
{
	/// <summary>
	/// A SeverityTraceSource whose events pass only while the throttler lets them.
	/// </summary>
	public class ThrottledSeverityTraceSource : SeverityTraceSource
	{
		public ThrottledSeverityTraceSource(string name, SourceLevels defaultLevel, IThrottles throttler)
			: base(name, defaultLevel)
		{
			foreach (TraceListener listener in Listeners)
			{
				listener.Filter = new ThrottleFilter(throttler);
			}
		}

		private class ThrottleFilter : TraceFilter
		{
			private readonly IThrottles m_throttler;

			public ThrottleFilter(IThrottles throttler)
			{
				m_throttler = throttler;
			}

			public override bool ShouldTrace(TraceEventCache cache, string source, TraceEventType eventType, int id, string formatOrMessage, object[] args, object data1, object[] data)
			{
				lock (m_throttler)
				{
					// Locking on the throttler serialises ShouldThrottle calls from threads
					// tracing at once.
					return !m_throttler.ShouldThrottle();
				}
			}
		}
	}
}
