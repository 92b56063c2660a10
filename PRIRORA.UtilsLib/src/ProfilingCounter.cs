/*
 * Counters register in a shared table keyed by name, ignoring case, and a later counter with the
 * same name replaces the earlier one. Increment and Value are atomic, and the listing methods
 * print a naturally sorted snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// A named count. Each one registers under its name, for the PROFiling commands.
	/// </summary>
	public class ProfilingCounter
	{
		public ProfilingCounter(string name)
		{
			Name = name;
			lock (s_counters)
			{
				s_counters[name] = this;
			}
		}

		public string Name { get; }

		public long Value => Interlocked.Read(ref m_value);

		public void Increment()
		{
			Interlocked.Increment(ref m_value);
		}

		public static void ListAll()
		{
			var counters = Snapshot();
			Console.WriteLine("{0} profiling counters", counters.Count);
			counters.ForEach(counter => Console.WriteLine(counter.Name));
		}

		public static void ShowAll()
		{
			Snapshot().ForEach(counter => Console.WriteLine("{0}: {1}", counter.Name, counter.Value));
		}

		private static List<ProfilingCounter> Snapshot()
		{
			lock (s_counters)
			{
				// Copied under the lock so the console writes run without holding it.
				return s_counters.Values.OrderBy(counter => counter.Name, NaturalSortComparer.Ascending).ToList();
			}
		}

		private long m_value;

		private static readonly Dictionary<string, ProfilingCounter> s_counters = new Dictionary<string, ProfilingCounter>(StringComparer.OrdinalIgnoreCase);
	}
}
