/*
 * Measures thread scheduling latency with one background thread per ThreadPriority value. Each
 * thread waits 1 ms on an event that nothing signals, times the actual wait in Stopwatch ticks and
 * records it in that priority's MyThreadData. Waits over 40 ms are traced, and waits over 100 ms
 * also raise ThreadTestLatencyEvent. Each state moves from Stopped to Starting, Running, Stopping
 * and back to Stopped: StartThreads and StopThreads only set it, each loop acts on it, and the
 * Start and Stop commands poll until every thread has changed. Other Threadtest commands show and
 * reset the statistics, adjust the thread pool and throw an unhandled exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable PossibleNullReferenceException

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Thread latency testing functions
    /// </summary>
    public class ThreadTest
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ThreadTest));

        /// <summary>
        /// Per-priority statistics in Stopwatch timestamp ticks, plus the run state shared between
        /// the command thread and that priority's test thread.
        /// </summary>
        private class MyThreadData
        {
            public long Max => m_max;

            /// <summary>
            /// Min and max start at the opposite extremes, so the first sample sets both.
            /// </summary>
            public void SetMinMax(long value)
            {
                if (value < m_min)
                {
                    m_min = value;
                }
                if (value > m_max)
                {
                    m_max = value;
                }

                m_tot += value;
                ++m_count;
            }

            public void Reset()
            {
                m_min = long.MaxValue;
                m_max = long.MinValue;
                m_tot = 0;
                m_count = 0;
            }

            /// <summary>
            /// Guards against a zero m_count so the average never divides by zero; values are
            /// converted from ticks to milliseconds, and the average uses integer division of
            /// ticks.
            /// </summary>
            public override string ToString()
            {
                if (m_count == 0)
                {
                    return $"No data. (ThreadState: {ThreadState})";
                }

                return
                    $"Min {StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_min),5:0.000}, " +
                    $"Max {StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_max),9:####0.000}, " +
                    $"Ave {StopwatchHelperFunctions.TimestampTicksToMilliseconds(m_tot / m_count),5:0.000}, " +
                    $"Count {m_count}, " +
                    $"ThreadState {ThreadState}";
            }

            private long m_min = long.MaxValue;
            private long m_max = long.MinValue;
            private long m_tot;
            private int m_count;
            /// <summary>
            /// Starts as Stopped, so StartThreads launches a thread for a fresh entry.
            /// </summary>
            public ThreadState ThreadState { get; set; } = ThreadState.Stopped;
        }

        /// <summary>
        /// Commands are always registered. Threads start only when startThreads is true, and only
        /// then is the start delay stored; with false, the delay stays 0.
        /// </summary>
        public ThreadTest(int startDelaySeconds = 0, bool startThreads = true)
        {
            Interp interp = Singleton<Interp>.Instance;
            CmdLevel level = interp.FindOrAddLevel("Threadtest", "The Thread Tester.");
            level.AddCmd(new Cmd("RUntimes", "Show minimum and maximum run times", TimesCmd));
            level.AddCmd(new Cmd("REset", "Reset minimum and maximum runtimes", ResetCmd));
            level.AddCmd(new Cmd("Chaos", "Try and cause an unhandled exception", ChaosCmd));
            level.AddCmd(new Cmd("POol", "Show available Threadpool threads", PoolCmd));

            level.AddCmd(new Cmd("POolMIn", "Set the minimum number of Threadpool threads <worker> <completion port>", PoolMinCmd, new Argument[]
            {
                new MandatoryArgument("worker min", "Min Number of worker threads"),
                new MandatoryArgument("completion port min", "Min number of completion port threads")
            }));

            level.AddCmd(new Cmd("POolMAx", "Set the maximum number of Threadpool threads <worker> <completion port>", PoolMaxCmd, new Argument[]
            {
                new MandatoryArgument("worker max", "Max Number of worker threads"),
                new MandatoryArgument("completion port max", "Max number of completion port threads")
            }));

            level.AddCmd(new Cmd("Message", "Toggles showing of latency messages by calling the message callback", MessCmd));
            level.AddCmd(new Cmd("Start", "Start the latency checking threads if they're not already running", StartCmd));
            level.AddCmd(new Cmd("STop", "Stop the latency checking threads if they're running", StopCmd));

            if (startThreads)
            {
                m_startDelaySeconds = startDelaySeconds;
                StartThreads();
            }
        }

        /// <summary>
        /// Adds a MyThreadData for any priority not yet in the dictionary, then starts a thread
        /// only for priorities whose state is Stopped.
        /// </summary>
        public void StartThreads()
        {
            foreach (ThreadPriority priority in Enum.GetValues(typeof(ThreadPriority)))
            {
                if (!m_eventThreadData.ContainsKey(priority))
                {
                    m_eventThreadData.Add(priority, new MyThreadData());
                }
            }
            foreach (ThreadPriority threadPriority in Enum.GetValues(typeof(ThreadPriority)))
            {
                if (m_eventThreadData[threadPriority].ThreadState == ThreadState.Stopped)
                {
                    // Set to Starting before the thread runs, so a second StartThreads call skips
                    // this priority instead of launching a duplicate.
                    m_eventThreadData[threadPriority].ThreadState = ThreadState.Starting;
                    var thread = new Thread(EventTestLoop)
                    {
                        IsBackground = true,
                        Priority = threadPriority,
                        Name = "EventThreadtest " + threadPriority
                    };
                    // The priority is passed as the start argument, which EventTestLoop uses as
                    // its dictionary key.
                    thread.Start(threadPriority);
                    ThreadManager.Add(thread);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"StartThreads: Not starting thread with priority {threadPriority} as it is not stopped.");
                }
            }
        }

        /// <summary>
        /// Only marks running or starting threads as Stopping; each loop sees the change and sets
        /// Stopped itself. A thread still in its start delay finds its state no longer Starting and
        /// goes straight to Stopped.
        /// </summary>
        private void StopThreads()
        {
            foreach (KeyValuePair<ThreadPriority, MyThreadData> kvp in m_eventThreadData)
            {
                if (kvp.Value.ThreadState.IsIn(ThreadState.Running, ThreadState.Starting))
                {
                    kvp.Value.ThreadState = ThreadState.Stopping;
                }
            }
        }

        private void StartCmd()
        {
            Console.Write("Starting event test threads.");
            // Threads started from the command skip any start-up delay.
            m_startDelaySeconds = 0;
            StartThreads();
            // Polls every second until every priority reports Running, printing a dot each time.
            while (m_eventThreadData.Where(data => data.Value.ThreadState == ThreadState.Running).Select(data => data.Value.ThreadState).ToList().Count < Enum.GetValues(typeof(ThreadPriority)).Length)
            {
                Console.Write(".");
                Thread.Sleep(1000);
            }
            Console.WriteLine();
            Console.WriteLine(@"Threads started.");
        }

        private void StopCmd()
        {
            Console.Write("Stopping event test threads.");
            StopThreads();
            // Polls every second until every entry is Stopped.
            while (m_eventThreadData.Where(data => data.Value.ThreadState != ThreadState.Stopped).ToList().Count > 0)
            {
                Console.Write(".");
                Thread.Sleep(1000);
            }
            Console.WriteLine();
            Console.WriteLine(@"Threads stopped.");
        }

        private void MessCmd()
        {
            m_showLatencyMessagesByRaisingMessageCallback = !m_showLatencyMessagesByRaisingMessageCallback;
            Console.WriteLine(@"{0} latency messages on status bar.", m_showLatencyMessagesByRaisingMessageCallback ? "Show" : "Don't show");
        }

        /// <summary>
        /// The arguments are mandatory, so their values are read without checks and passed straight
        /// to the thread pool.
        /// </summary>
        private void PoolMaxCmd(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("worker max", out int w);
            args.GetInt32ValueForArgument("completion port max", out int cpt);
            ThreadPool.SetMaxThreads(w, cpt);
        }

        private void PoolMinCmd(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("worker min", out int w);
            args.GetInt32ValueForArgument("completion port min", out int cpt);
            ThreadPool.SetMinThreads(w, cpt);
        }

        private void PoolCmd()
        {
            ThreadPool.GetAvailableThreads(out int avW, out int avCp);
            ThreadPool.GetMinThreads(out int minW, out int minCp);
            ThreadPool.GetMaxThreads(out int maxW, out int maxCp);
            Console.WriteLine(@"Worker Threads ..........  Min:{0} Max{1} Available{2}", minW, maxW, avW);
            Console.WriteLine(@"Completion Port Threads .. Min:{0} Max{1} Available{2}", minCp, maxCp, avCp);
        }

        private void TimesCmd()
        {
            Console.WriteLine(@"{0} High resolution timers", Stopwatch.IsHighResolution ? "Using" : "Not using");
            Console.WriteLine();
            // Entries exist only after StartThreads has run at least once.
            if (m_eventThreadData.Count > 0)
            {
                Console.WriteLine(@"Event wait 1ms test data:");
                foreach (KeyValuePair<ThreadPriority, MyThreadData> kvp in m_eventThreadData)
                {
                    Console.WriteLine($@"    {kvp.Key.ToString().PadRight(12)} {kvp.Value}");
                }
            }
            else
            {
                Console.WriteLine(@"Event wait threads not running - use the ""Start"" command to start them to get info here on thread latency...");
            }
        }

        private void ResetCmd()
        {
            foreach (KeyValuePair<ThreadPriority, MyThreadData> kvp in m_eventThreadData)
            {
                kvp.Value.Reset();
            }
        }

        /// <summary>
        /// The local function throws on a new thread that has no handler, so the exception is
        /// unhandled and the runtime's unhandled-exception handling decides what happens to the
        /// process.
        /// </summary>
        private void ChaosCmd()
        {
            void ThrowException()
            {
                throw new Exception("Cause some unhandled exception chaos to see how the system copes with it.");
            }
            new Thread(ThrowException).Start();
        }

        public event EventHandler<ThreadTestEventArgs> ThreadTestMessageEvent;

        public event EventHandler<ThreadTestLatencyEventArgs> ThreadTestLatencyEvent;

        private void EventTestLoop(object data)
        {
            ThreadManager.Add();
            ThreadPriority priority = (ThreadPriority)data;
            try
            {
                // Waits m_startDelaySeconds before measuring; the Start command sets this to 0.
                Thread.Sleep(m_startDelaySeconds * 1000);
                long startTicks = System.Diagnostics.Stopwatch.GetTimestamp();
                // Nothing sets this event, so each WaitOne(1) times out, and any time beyond about
                // 1 ms is scheduling delay.
                var autoResetEvent = new AutoResetEvent(false);

                // Moves to Running only if the state is still Starting; if StopThreads has already
                // set Stopping, the loop is skipped and the state goes to Stopped.
                if (m_eventThreadData[priority].ThreadState == ThreadState.Starting)
                {
                    m_eventThreadData[priority].ThreadState = ThreadState.Running;
                    while (!LifetimeManagement.ApplicationHasBegunShuttingDown && m_eventThreadData[priority].ThreadState == ThreadState.Running)
                    {
                        autoResetEvent.WaitOne(1);
                        long end = System.Diagnostics.Stopwatch.GetTimestamp();
                        // The sample covers the wait plus the time until this thread ran again.
                        m_eventThreadData[priority].SetMinMax(end - startTicks);

                        float latency = StopwatchHelperFunctions.TimestampTicksToMilliseconds(end - startTicks);

                        // E.g. 120 ms traces a warning, raises ThreadTestLatencyEvent and, for
                        // Normal priority, sends a message; 50 ms traces at Information and only
                        // sends a message for Normal; 30 ms only updates the statistics.
                        if (latency > 100)
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, 0, "{0} priority thread ran after {1}ms", priority, StopwatchHelperFunctions.TimestampTicksToMilliseconds(end - startTicks));

                            ThreadTestLatencyEvent?.Invoke(this, new ThreadTestLatencyEventArgs { Priority = priority, Latency = latency});

                            if (priority == ThreadPriority.Normal)
                            {
                                DoMessageCallback($"{ProcessUtil.ExecutableName} thread latency of {latency}");
                            }
                        }
                        else if (latency > 40)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0, "{0} priority thread ran after {1}ms", priority, StopwatchHelperFunctions.TimestampTicksToMilliseconds(end - startTicks));

                            if (priority == ThreadPriority.Normal)
                            {
                                DoMessageCallback($"{ProcessUtil.ExecutableName} thread latency of {latency}");
                            }
                        }
                        // Restarting the timestamp after the tracing keeps the time spent tracing
                        // and raising events out of the next sample.
                        startTicks = System.Diagnostics.Stopwatch.GetTimestamp();
                    }
                }
                autoResetEvent.Dispose();
                m_eventThreadData[priority].ThreadState = ThreadState.Stopped;
            }
            catch (Exception exception)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Latency checking thread exits due to {0}", exception);
                try
                {
                    // Even after a failure, the state is set to Stopped so StartThreads can launch
                    // this priority again.
                    m_eventThreadData[priority].ThreadState = ThreadState.Stopped;
                }
                catch (Exception removeException)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Failed removing thread from dictionary because {0}", removeException);
                }
            }
        }

        /// <summary>
        /// Sends nothing until the Message command switches messages on.
        /// </summary>
        private void DoMessageCallback(string message)
        {
            if (!m_showLatencyMessagesByRaisingMessageCallback)
            {
                return;
            }

            ThreadTestMessageEvent?.Invoke(this, new ThreadTestEventArgs(message));
        }

        /// <summary>
        /// Builds names such as "Max Normal latency in last second" from the priority.
        /// </summary>
        private string LastSecondCounterName(ThreadPriority priority) => @"Max " + priority + @" latency in last second";

        private string MaxCounterName(ThreadPriority priority) => @"Max " + priority + @" latency";

        /// <summary>
        /// Keyed by priority, with one entry per ThreadPriority value once StartThreads has run.
        /// </summary>
        private readonly Dictionary<ThreadPriority, MyThreadData> m_eventThreadData = new Dictionary<ThreadPriority, MyThreadData>();

        /// <summary>
        /// Nested here, so inside ThreadTest the name ThreadState means this enum, not
        /// System.Threading.ThreadState.
        /// </summary>
        private enum ThreadState
        {
            Starting,
            Running,
            Stopping,
            Stopped
        }

        private int m_startDelaySeconds;
        private bool m_showLatencyMessagesByRaisingMessageCallback;
    }
}
