using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace PRIRORA.Severity
{
	/// <summary>
	/// A named trace source whose events all go to one shared output, set with SetOutputFile (the log
	/// file once the application has initialised; nowhere before). Each source keeps its own level,
	/// which SetLevel can change by name.
	/// </summary>
	public class SeverityTraceSource : TraceSource
	{
		public const string AllSources = "*";

		private static readonly object s_outputLock = new object();
		private static readonly List<WeakReference<SeverityTraceSource>> s_sources = new List<WeakReference<SeverityTraceSource>>();
		private static readonly Dictionary<string, SourceLevels> s_levels = new Dictionary<string, SourceLevels>(StringComparer.OrdinalIgnoreCase);
		private static TextWriter s_output;

		public SeverityTraceSource(string name)
			: this(name, SourceLevels.Warning)
		{
		}

		public SeverityTraceSource(string name, SourceLevels defaultLevel)
			: base(name, defaultLevel)
		{
			Listeners.Clear();
			Listeners.Add(new SharedOutputListener());

			lock (s_sources)
			{
				s_sources.Add(new WeakReference<SeverityTraceSource>(this));
				if (s_levels.TryGetValue(name, out var level) || s_levels.TryGetValue(AllSources, out level))
				{
					Switch.Level = level;
				}
			}
		}

		/// <summary>
		/// Sets the level of the sources with this name, now and when made later; "*" sets all.
		/// </summary>
		public static void SetLevel(string name, SourceLevels level)
		{
			lock (s_sources)
			{
				s_levels[name] = level;
				s_sources.RemoveAll(reference => !reference.TryGetTarget(out _));
				foreach (var reference in s_sources)
				{
					if (reference.TryGetTarget(out var source) && (name == AllSources || string.Equals(source.Name, name, StringComparison.OrdinalIgnoreCase)))
					{
						source.Switch.Level = level;
					}
				}
			}
		}

		/// <summary>
		/// The file every source writes to, appended to; null until set.
		/// </summary>
		public static string OutputFilePath { get; private set; }

		public static void SetOutputFile(string path)
		{
			lock (s_outputLock)
			{
				s_output?.Dispose();
				s_output = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete));
				OutputFilePath = path;
			}
		}

		public void TraceEvent(TraceEventType eventType, string message)
		{
			TraceEvent(eventType, 0, message);
		}

		public void TraceEvent(TraceEventType eventType, string format, params object[] args)
		{
			TraceEvent(eventType, 0, format, args);
		}

		public void TraceVerbose(string message)
		{
			TraceEvent(TraceEventType.Verbose, 0, message);
		}

		public void TraceWarning(string message)
		{
			TraceEvent(TraceEventType.Warning, 0, message);
		}

		public void TraceError(string message)
		{
			TraceEvent(TraceEventType.Error, 0, message);
		}

		/// <summary>
		/// Marks the start of a run in the output, whatever this source's level.
		/// </summary>
		public void Begin(string message)
		{
			WriteLine($"==== {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {Name}: {message} ====");
		}

		private static void WriteLine(string line)
		{
			lock (s_outputLock)
			{
				s_output?.WriteLine(line);
				s_output?.Flush();
			}
		}

		private class SharedOutputListener : TraceListener
		{
			public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
			{
				if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
				{
					return;
				}

				SeverityTraceSource.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{eventType}] {source}: {message}");
			}

			public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
			{
				TraceEvent(eventCache, source, eventType, id, args == null || args.Length == 0 ? format : string.Format(format, args));
			}

			public override void Write(string message)
			{
				SeverityTraceSource.WriteLine(message);
			}

			public override void WriteLine(string message)
			{
				SeverityTraceSource.WriteLine(message);
			}
		}
	}
}
