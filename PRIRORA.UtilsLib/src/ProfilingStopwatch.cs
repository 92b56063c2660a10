/*
 * Stopwatches register in a case-insensitive name table, and a same-named one replaces the
 * earlier. Start records a timestamp, and Stop adds the elapsed Stopwatch ticks to the total,
 * maximum and count under the instance lock. ToString reads these under the same lock to print
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// A named stopwatch that adds up the time between each Start and Stop. Each one registers
	/// under its name, for the PROFiling commands.
	/// </summary>
	public class ProfilingStopwatch
	{
		public ProfilingStopwatch(string name)
		{
			Name = name;
			lock (s_stopwatches)
			{
				s_stopwatches[name] = this;
			}
		}

		public string Name { get; }

		public void Start()
		{
			// Each stopwatch has one start timestamp, so overlapping Start calls, as from two
			// threads, all measure from the latest start.
			m_startTimestamp = Stopwatch.GetTimestamp();
		}

		public void Stop()
		{
			long elapsed = Stopwatch.GetTimestamp() - m_startTimestamp;
			lock (this)
			{
				m_totalTicks += elapsed;
				m_maxTicks = Math.Max(m_maxTicks, elapsed);
				m_count++;
			}
		}

		public override string ToString()
		{
			lock (this)
			{
				if (m_count == 0)
				{
					return $"{Name}: no timings";
				}

				// The average is integer division of ticks before conversion: 10 ticks over 3
				// timings gives 3 ticks.
				return $"{Name}: count {m_count}, total {m_totalTicks.TimestampTicksToMilliseconds():0.000}ms, " +
					$"average {(m_totalTicks / m_count).TimestampTicksToMilliseconds():0.000}ms, max {m_maxTicks.TimestampTicksToMilliseconds():0.000}ms";
			}
		}

		public static void ListAll()
		{
			List<string> names;
			lock (s_stopwatches)
			{
				names = s_stopwatches.Keys.OrderBy(name => name, NaturalSortComparer.Ascending).ToList();
			}

			Console.WriteLine("{0} profiling stopwatches", names.Count);
			names.ForEach(Console.WriteLine);
		}

		public static void ShowByName(string name)
		{
			ProfilingStopwatch stopwatch;
			lock (s_stopwatches)
			{
				s_stopwatches.TryGetValue(name, out stopwatch);
			}

			// The lookup ignores case, as the table's comparer does.
			Console.WriteLine(stopwatch != null ? stopwatch.ToString() : $"No profiling stopwatch named \"{name}\"");
		}

		private long m_startTimestamp;
		private long m_totalTicks;
		private long m_maxTicks;
		private int m_count;

		private static readonly Dictionary<string, ProfilingStopwatch> s_stopwatches = new Dictionary<string, ProfilingStopwatch>(StringComparer.OrdinalIgnoreCase);
	}
}
