/*
 * Runs one named initialisation action with tracing around it: a start line, then either an error
 * line and the exception passed on, or HasRun set and the time taken. InitSection overrides Run to
 * run its children before this.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.AppInit;

/// <summary>
/// One named step of the application's initialisation; marked as run once its action returns.
/// </summary>
public class InitElement
{
    public InitElement(string name, Action<InitParameters> action)
    {
        Name = name;
        m_action = action;
    }

    public string Name { get; }

    public bool HasRun { get; private set; }

    public virtual void Run(InitParameters parameters)
    {
        s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} begins", Name);
        long start = Stopwatch.GetTimestamp();
        try
        {
            m_action(parameters);
        }
        catch (Exception ex)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "{0} failed: {1}", Name, ex.Message);
            // A bare throw keeps the original stack trace. HasRun stays false and no timing line
            // is written.
            throw;
        }

        HasRun = true;
        s_trace.TraceEvent(TraceEventType.Information, 0, "{0} took {1:0.0}ms", Name, start.MillisecondsSinceTimestamp());
    }

    private readonly Action<InitParameters> m_action;
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Init", SourceLevels.Information);
}
