using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Saves the registered ini files together (at the end of initialisation, so their defaults
	/// are written out). A save that fails is traced and the others still run.
	/// </summary>
	public static class IniFileManager
	{
		public static void RegisterIniFile(string name, Action save)
		{
			lock (s_iniFiles)
			{
				s_iniFiles[name] = save;
			}
		}

		public static void SaveIniFiles()
		{
			List<KeyValuePair<string, Action>> iniFiles;
			lock (s_iniFiles)
			{
				iniFiles = new List<KeyValuePair<string, Action>>(s_iniFiles);
			}

			s_trace.TraceEvent(TraceEventType.Information, 0, "Saving {0} ini files", iniFiles.Count);
			foreach (var iniFile in iniFiles)
			{
				try
				{
					iniFile.Value();
				}
				catch (Exception ex)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to save ini file {0}: {1}", iniFile.Key, ex);
				}
			}
		}

		private static readonly Dictionary<string, Action> s_iniFiles = new Dictionary<string, Action>();
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("IniFileManager");
	}
}
