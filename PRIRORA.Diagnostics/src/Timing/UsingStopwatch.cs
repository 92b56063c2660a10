using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Timing {
	/// <summary>
	/// Can be used to time a section of code with trace messages being output. Particularly useful if part of it returns early.
	/// </summary>
	/// <remarks>
	/// You can optional specify a storage container that the durations will go into instead of traceMessageing.
	/// This introduces some subtle changes to the semantics.
	/// 1) No Start trace message will be issued.
	/// 2) The end trace message is not issued unless the duration exceeds that warning duration.
	/// 3) If it exceeds the warning time, the end trace message has the word Warning in it.
	/// </remarks>
	public sealed class UsingStopwatch: IDisposable {
		/// <summary>
		/// When allDurations is given, the start trace is skipped and the end trace appears only if
		/// the warning threshold is passed.
		/// </summary>
		public UsingStopwatch(string debugString, UsingStopwatchData allDurations = null, SeverityTraceSource traceSource = null, int traceWarningDurationMs = DefaultTraceWarningDurationMs, Action warningDurationAction = null) {
			m_trace = traceSource ?? s_defaultTrace;
			m_debugString = debugString;
			m_timingDataStore = allDurations;
			m_traceWarningDurationMs = traceWarningDurationMs;
			m_warningDurationAction = warningDurationAction;
			if (allDurations == null) {
				m_trace.TraceEvent(TraceEventType.Information, 0, "{0} started", m_debugString);
			}

			// Timing starts after the start trace, so the cost of tracing is not included in the
			// duration.
			m_startTime = Stopwatch.GetTimestamp();
		}

		private readonly SeverityTraceSource m_trace;
		private readonly long m_startTime;
		private readonly string m_debugString;
		private readonly Action m_warningDurationAction;
		private readonly int m_traceWarningDurationMs;
		private readonly UsingStopwatchData m_timingDataStore;
		private const int DefaultTraceWarningDurationMs = 250;

		public void Dispose() {
			float durationMs = StopwatchHelperFunctions.MillisecondsSinceTimestamp(m_startTime);

			// The sample is always stored, whether or not the warning fires.
			m_timingDataStore?.AddSample(durationMs);

			if (durationMs > m_traceWarningDurationMs) {
				m_trace.TraceEvent(TraceEventType.Warning, 0, "{0} took {1:N2}ms", m_debugString, durationMs);
				// The action runs on the thread that disposes this object, after the warning has
				// been traced.
				m_warningDurationAction?.Invoke();
			}
			else if (m_timingDataStore == null) {
				m_trace.TraceEvent(TraceEventType.Information, 0, "{0} took {1:N2}ms", m_debugString, durationMs);
			}
		}

		private static readonly SeverityTraceSource s_defaultTrace = new SeverityTraceSource("UsingStopwatch");

		/// <summary>
		/// Class to store all the stop watch data. It's thread safe internally, but the properties and
		/// functions only takes a snapshot of the current state, so if new data comes in it won't be reflected in them.
		/// Not sure how to improve that - but it should be enough to do what we need at least for now.
		/// </summary>
		public sealed class UsingStopwatchData {
			public UsingStopwatchData(int numDecimalPlaces = 1) {
				NumberOfDecimalPlaces = numDecimalPlaces;
			}

			public bool AnySamples {
				get {
					lock (m_sampleData) {
						return m_sampleData.Count > 0;
					}
				}
			}

			public int NumSamples {
				get {
					lock (m_sampleData) {
						return m_sampleData.Values.Sum();
					}
				}
			}
			public double? Min {
				get {
					lock (m_sampleData) {
						// Keys are sorted ascending, so the first key is the minimum and the last
						// key is the maximum, both after rounding.
						return m_sampleData.Count <= 0 ? null : m_sampleData.Keys.First();
					}
				}
			}
			public double? Max {
				get {
					lock (m_sampleData) {
						return m_sampleData.Count <= 0 ? null : m_sampleData.Keys.Last();
					}
				}
			}
			public double? Average {
				get {
					lock (m_sampleData) {
						double total = 0;
						int count = 0;
						foreach (KeyValuePair<double, int> kvp in m_sampleData) {
							// Each key is a rounded duration and each value is its count. Example:
							// keys 1.2 with count 3 and 1.5 with count 1 give (3.6 + 1.5) / 4 =
							// 1.275.
							total += kvp.Key * kvp.Value;
							count += kvp.Value;
						}

						return count <= 0 ? null : total / count;
					}
				}
			}

			public int NumberOfDecimalPlaces { get; }

			public void AddSample(double durationMs) {
				// Rounding first groups close durations under one key. Example: with 1 decimal
				// place, 1.23 and 1.18 both count under 1.2.
				double preciseDurationMs = Math.Round(durationMs, NumberOfDecimalPlaces);
				lock (m_sampleData) {
					if (m_sampleData.ContainsKey(preciseDurationMs)) {
						++m_sampleData[preciseDurationMs];
					}
					else {
						m_sampleData[preciseDurationMs] = 1;
					}
				}
			}

			public void Clear() {
				lock (m_sampleData) {
					m_sampleData.Clear();
				}
			}

			public string ToAvgMinMaxAndCountString() {
				// lock must be outside so we have a consistent snapshot. Note: Average, Min timeMs Max take their own locks.
				lock (m_sampleData) {
					if (m_sampleData.Count == 0) {
						return "No profiling information yet";
					}

					// The format string is built at run time, for example {0:F1} when there is 1
					// decimal place. It uses the invariant culture, so the decimal point is always
					// '.'.
					string minString = string.Format(CultureInfo.InvariantCulture, $"{{0:F{NumberOfDecimalPlaces}}}", Min);
					string maxString = string.Format(CultureInfo.InvariantCulture, $"{{0:F{NumberOfDecimalPlaces}}}", Max);
					return $"avg {Average:N3}ms, min {minString}ms, max {maxString}ms, samples {NumSamples}.";
				}
			}

			public string ToDetailedTimingString() {
				lock (m_sampleData) {
					if (m_sampleData.Count == 0) {
						return "No profiling information yet";
					}

					var builder = new StringBuilder(m_sampleData.Count * 32);
					foreach (KeyValuePair<double, int> kvp in m_sampleData) {
						string val = string.Format(CultureInfo.InvariantCulture, $"{{0:F{NumberOfDecimalPlaces}}}", kvp.Key);
						builder
							.Append(val)
							.Append("ms had ")
							.Append(kvp.Value)
							.AppendLine(" entries.");
					}
					return builder.ToString();
				}
			}

			/// <summary>
			/// A SortedDictionary keeps the keys ordered. Min, Max and the detailed listing rely on
			/// this order. It also serves as the lock object.
			/// </summary>
			private readonly SortedDictionary<double, int> m_sampleData = new SortedDictionary<double, int>();
		}
	}
}
