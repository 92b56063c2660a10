using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Checks that are reported, not thrown: a failed assert traces an error with the stack to the
	/// registered trace source (standard error until one is registered) and execution goes on.
	/// </summary>
	public static class PriroraAssert
	{
		private static TraceSource s_traceSource;

		public static void RegisterTraceSource(TraceSource traceSource)
		{
			s_traceSource = traceSource;
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Fail("Assertion failed");
			}
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Fail(message);
			}
		}

		public static void Fail(string message)
		{
			var text = $"ASSERT: {message}{Environment.NewLine}{Environment.StackTrace}";
			if (s_traceSource != null)
			{
				s_traceSource.TraceEvent(TraceEventType.Error, 0, text);
			}
			else
			{
				Console.Error.WriteLine(text);
			}
		}

		public static bool ForAll<T>(IEnumerable<T> items, Func<T, bool> predicate)
		{
			return items.All(predicate);
		}
	}
}
