using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.AppInit;

/// <summary>
/// Base of the applications: a derived class lays out its initialisation steps in
/// ConfigureInitOrder, as sections of named elements under TopLevelInitSection, and Init runs them
/// in that order.
/// </summary>
public abstract class PriroraApp
{
    protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraApp", SourceLevels.Information);

    protected InitSection TopLevelInitSection { get; } = new InitSection("TopLevel");

    /// <summary>
    /// Lays out the initialisation steps under TopLevelInitSection.
    /// </summary>
    protected abstract void ConfigureInitOrder();

    /// <summary>
    /// Runs the steps in order. A step that throws ends the initialisation with that exception
    /// (MultipleInstancesForbiddenException when another instance runs).
    /// </summary>
    public void Init(InitParameters parameters)
    {
        ConfigureInitOrder();
        TopLevelInitSection.Run(parameters);
    }

    protected InitElement CreateInitElement(string name, Action<InitParameters> action)
    {
        return new InitElement(name, action);
    }

    /// <summary>
    /// Registers the thread that runs the initialisation with the ThreadManager.
    /// </summary>
    protected void AddMainThreadToThreadManager(InitParameters parameters)
    {
        ThreadManager.Add("Main");
    }

    /// <summary>
    /// Sends all tracing to a new log file for this run in the current log folder, then applies
    /// the trace levels that "Severity.TraceLevels" gives ("Name=Level;Other=Level", "*" for all).
    /// </summary>
    protected void InitTelnetAndSeverity(InitParameters parameters)
    {
        Directory.CreateDirectory(SystemFilePaths.CurrentLogFileDir);
        var logFilePath = Path.Combine(SystemFilePaths.CurrentLogFileDir, $"{UtilsLib.ProcessUtil.ExecutableName}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}_{UtilsLib.ProcessUtil.GetProcessId()}.log");
        SeverityTraceSource.SetOutputFile(logFilePath);

        if (parameters.TryGetParameter("Severity.TraceLevels", out string traceLevels))
        {
            foreach (var setting in traceLevels.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var nameAndLevel = setting.Split('=', StringSplitOptions.TrimEntries);
                if (nameAndLevel.Length == 2 && Enum.TryParse(nameAndLevel[1], true, out SourceLevels level))
                {
                    SeverityTraceSource.SetLevel(nameAndLevel[0], level);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "InitTelnetAndSeverity: ignoring trace level setting \"{0}\"", setting);
                }
            }
        }
    }

    /// <summary>
    /// The INITialisation level: Show lists the sections and their elements in order, and which
    /// have run.
    /// </summary>
    protected void AddInitialisationCommands()
    {
        Singleton<Interp>.Instance.FindOrAddLevel("INITialisation", "Application initialisation.")
            .AddCmd(new Cmd("Show", "Show the initialisation sections and elements in order, and which have run", ShowInitCmd));
    }

    private void ShowInitCmd()
    {
        ShowInitElement(TopLevelInitSection, 0);
    }

    private static void ShowInitElement(InitElement element, int depth)
    {
        var indent = new string(' ', depth * 2);
        if (element is InitSection section)
        {
            Console.WriteLine("{0}{1}:", indent, section.Name);
            foreach (var nested in section.Elements)
            {
                ShowInitElement(nested, depth + 1);
            }
        }
        else
        {
            Console.WriteLine("{0}{1} [{2}]", indent, element.Name, element.HasRun ? "run" : "not run");
        }
    }
}
