/*
 * Watches and exercises .NET garbage collection from the command interpreter. The constructor
 * registers the Garbage commands, starts the GcNotifier finalizer probe and launches a background
 * thread that runs Memsize. Memsize wakes every 10 seconds, or when shutdown begins. It compares
 * GC heap size and working set against the last reported values and against the high, maximum and
 * normal thresholds, tracing changes and raising the static memory events. The Grab and Free
 * commands hold and release byte arrays in m_chunks to create memory pressure on purpose, while
 * GcNotifier reports collections by generation to the message callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// Carries the text sent through GarbageTestMessageCallback; the message is set once in the
    /// constructor.
    /// </summary>
    public class GarbageTestEventArgs : EventArgs
    {
        public string Message { get; }

        public GarbageTestEventArgs(string message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// Instance members hold the thresholds and alarm flags; the events, the trace source and the
    /// message toggle are static, so every instance shares them.
    /// </summary>
    public class GarbageTest
    {
        /// <summary>
        /// Raised by DoMessageCallback with a null sender, and only while the Message command has
        /// switched messages on.
        /// </summary>
        public static event EventHandler<GarbageTestEventArgs> GarbageTestMessageCallback;

        // Event for monitor memory detection
        public static event EventHandler MaximumMemoryUseExceeded;
        /// <summary>
        /// Raised once when GC heap size or working set first goes above the high threshold; it can
        /// fire again only after the return to normal has cleared the flag.
        /// </summary>
        public static event EventHandler HighMemoryUse;
        /// <summary>
        /// Raised when GC heap size and working set are both below the normal threshold after a
        /// high-use alarm.
        /// </summary>
        public static event EventHandler ReturnedToNormalMemoryUse;

        /// <summary>
        /// Baselines for the change trace in Memsize; seeded in the constructor and replaced only
        /// when a trace line is written.
        /// </summary>
        private long m_lastReportedGcMemory;
        private long m_lastReportedTotalPhysicalMemoryUsed;

        /// <summary>
        /// Runs a full blocking collection, waits for finalizers, pauses one second and collects
        /// again, tracing who asked and how long it took. CompactOnce makes the next full blocking
        /// collection also compact the large object heap, after which the runtime returns the mode
        /// to its default.
        /// </summary>
        public static void ForceGc2(string forcedBy, bool compactLargeObjectHeap = true)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Collecting garbage on behalf of \"{0}\"{1}.", forcedBy, compactLargeObjectHeap ? " (including LOH)" : "");
            // Environment.TickCount is in milliseconds, so the traced duration includes the
            // one-second sleep; e.g. 1000 at start and 2350 at end traces 1350ms.
            int startTick = Environment.TickCount;
            if (compactLargeObjectHeap)
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            // Lets finalizers release what they hold so the second collection can reclaim it.
            GC.WaitForPendingFinalizers();
            // Second collection might not be necessary, but it does seem to stop gradual growth
            //   of the total physical memory used (WorkingSet64). Perhaps uncollected memory
            //   from earlier collections (via lists) gradually get caught up in a later generation
            //   collection.
            Thread.Sleep(1000);
            GC.Collect();
            int endTick = Environment.TickCount;
            s_trace.TraceEvent(TraceEventType.Information, 0, "Collecting garbage took {0}ms", endTick - startTick);
        }

        /// <summary>
        /// Static, so the event goes out with a null sender; nothing is sent while
        /// s_showLatencyMessagesOnStatusBar is false, which is its initial value.
        /// </summary>
        private static void DoMessageCallback(string message)
        {
            if (!s_showLatencyMessagesOnStatusBar)
                return;
            GarbageTestMessageCallback?.Invoke(null, new GarbageTestEventArgs(message));
        }

        /// <summary>
        /// Builds help text listing an enum's names, each followed by a pipe, so an enum with names
        /// A and B yields "A|B|".
        /// </summary>
        private string GetEnumStr(Type t)
        {
            string[] sl = Enum.GetNames(t);
            StringBuilder msg = new StringBuilder();
            foreach (string s in sl)
            {
                msg.Append(s);
                msg.Append("|");
            }
            return msg.ToString();
        }

        #region Garbage test objects
        /// <summary>
        /// Byte arrays from GrabCmd; holding them in this list keeps them reachable, so the GC
        /// cannot reclaim them until FreeCmd removes them.
        /// </summary>
        private readonly List<byte[]> m_chunks = new List<byte[]>();
        /// <summary>
        /// Created with only a callback, so it stays idle until MonitorUsageCmd calls Change.
        /// </summary>
        private readonly Timer m_monitorTimer = new Timer(ShowMonitorInformation);
        // Limits after which we are in trouble
        private const long HighMemoryGracePeriodTicks = 30 * 1000;
        /// <summary>
        /// A zero passed to the constructor for either delta falls back to these defaults.
        /// </summary>
        public const long DefaultGcMemoryTraceDelta = 100 * 1024 * 1024;   // 100MB - but actual GC use is noisy so we generally use the constructor argument...
        public const long DefaultPhysicalMemoryTraceDelta = 25 * 1024 * 1024; // 25MB

        /// <summary>
        /// Thresholds in bytes, each compared in Memsize against both GC heap size and working set.
        /// The Int64.MaxValue defaults for maximum and high mean those alarms never trigger unless
        /// set; with the default normal of 0, no value can fall below it.
        /// </summary>
        private readonly long m_maximumMemoryUse;
        private readonly long m_highMemoryUse;
        private readonly long m_normalMemoryUse;
        private readonly long m_gcMemoryTraceDelta;
        private readonly long m_physicalMemoryTraceDelta;
        /// <summary>
        /// Latches, so each alarm is raised once per crossing instead of on every poll; the maximum
        /// latch is never cleared in this class.
        /// </summary>
        private bool m_raisedMaximumMemoryUseExceeded;
        private bool m_raisedHighMemoryUse;
        /// <summary>
        /// Environment.TickCount when the high-use alarm was raised, reset to 0 on return to
        /// normal; the maximum check measures its grace period from this value.
        /// </summary>
        private long m_raisedHighMemoryUseTicks;

        public const long OneGigabyte = 1024 * 1024 * 1024;
        public const long OneMegabyte = 1024 * 1024;
        public const long OneKilobyte = 1024;

        /// <summary>
        /// Toggled by the Message command and read by DoMessageCallback on the finalizer thread.
        /// </summary>
        private static bool s_showLatencyMessagesOnStatusBar;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GarbageTest", SourceLevels.Information);

        /// <summary>
        /// Each construction registers the Garbage command level, starts a GcNotifier and launches
        /// its own reporter thread.
        /// </summary>
        public GarbageTest(long maximumMemoryUse = Int64.MaxValue, long highMemoryUse = Int64.MaxValue, long normalMemoryUse = 0, long physicalMemoryTraceDelta = DefaultPhysicalMemoryTraceDelta, long gcMemoryTraceDelta = DefaultGcMemoryTraceDelta)
        {
            m_maximumMemoryUse = maximumMemoryUse;
            m_highMemoryUse = highMemoryUse;
            m_normalMemoryUse = normalMemoryUse;
            // Zero means use the default, e.g. a gcMemoryTraceDelta of 0 becomes 100 MB.
            m_gcMemoryTraceDelta = gcMemoryTraceDelta == 0 ? DefaultGcMemoryTraceDelta : gcMemoryTraceDelta;
            m_physicalMemoryTraceDelta = physicalMemoryTraceDelta == 0 ? DefaultPhysicalMemoryTraceDelta : physicalMemoryTraceDelta;

            CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel("Garbage", "Garbage collection tests");
            level.AddCmd(new Cmd("Show", "Show garbage collector settings", ShowCmd));
            level.AddCmd(new Cmd("SETLatency", "Sets latency mode", LatencyCmd, new MandatoryArgument("mode", $"Latency mode to use ({GetEnumStr(typeof (GCLatencyMode))})")));
            level.AddCmd(new Cmd("COllect", "Force garbage collector to run, with arguments.", CollectCmd,
                new MandatoryArgument("generation", "Generation to collect"),
                new MandatoryArgument("mode", $"Mode for garbage collection ({GetEnumStr(typeof (GCCollectionMode))})")));
            level.AddCmd(new Cmd("Force", "Force a full GC in the same way the app does.", ForceCmd,
                new OptionalArgument("loh", "Compact Large Object Heap")));
            level.AddCmd(new Cmd("GRAB", "Grab some memory", GrabCmd,
                new MandatoryArgument("bytes", "Size in bytes of chunk to grab"),
                new OptionalArgument("num", "Number of chunks to grab")));
            level.AddCmd(new Cmd("FREE", "Free some memory", FreeCmd,
                new OptionalArgument("num", "Number of chunks to remove")));
            level.AddCmd(new Cmd("MONitor", "Monitor memory usage: Monitor (start/stop) [milliseconds between checks]", MonitorUsageCmd,
                new MandatoryArgument("state", "start/stop"),
                new OptionalArgument("time", "Time in milliseconds between messages. 0 to disable")));
            level.AddCmd(new Cmd("Message", "Toggles showing of GC messages on the status bar", MessCmd));

            // Creates the first finalizable probe object; from then on, each probe's finalizer
            // creates the next one.
            GcNotifier.Start();
            // Lets shutdown wake the reporter thread early instead of it waiting out its 10-second
            // poll.
            LifetimeManagement.OnBeginShutDown += LifetimeManagementOnOnBeginShutDown;

            // Seeds the baselines so the first poll reports only a change relative to start-up.
            m_lastReportedGcMemory = GC.GetTotalMemory(false);
            m_lastReportedTotalPhysicalMemoryUsed = Process.GetCurrentProcess().WorkingSet64;

            // Check the GC memory use and send a message if there is a notable change in the memory size
            Thread memorySizeReporter = new Thread(Memsize)
            {
                IsBackground = true,
                Name = "Memory Size Reporter",
                Priority = ThreadPriority.Highest
            };
            // The thread is background and at highest priority, so it does not keep the process
            // alive and is scheduled ahead of normal work.
            ThreadManager.Add(memorySizeReporter);
            memorySizeReporter.Start();
        }

        private void LifetimeManagementOnOnBeginShutDown(object sender, EventArgs e)
        {
            // Signals the wait in Memsize; that pass sees workingSetChanged as true, which forces
            // one more memory trace before the loop condition is checked again.
            s_waitForMemSize.Set();
        }

        /// <summary>
        /// Without the loh argument, ForceGc2 uses its default and compacts the large object heap.
        /// </summary>
        private void ForceCmd(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("loh"))
            {
                args.GetBoolValueForArgument("loh", out var compact);
                // "YOU" appears in the trace as the requester.
                ForceGc2("YOU", compact);
            }
            else
                ForceGc2("YOU");
        }

        private void MessCmd()
        {
            // The flag is static, so toggling it affects every GarbageTest instance.
            s_showLatencyMessagesOnStatusBar = !s_showLatencyMessagesOnStatusBar;
            Console.WriteLine("{0} GC messages on status bar.", s_showLatencyMessagesOnStatusBar ? "Show" : "Don't show");
        }

        private void MonitorUsageCmd(UserArgumentValues args)
        {
            if (!args.ArgumentIsPresent("state"))
            {
                Console.WriteLine("You must specify 'start' or 'stop', e.g. \"Monitor start\"");
                return;
            }
            args.GetValueForArgument("state", out string state);
            // State must be start or stop, compared ignoring case.
            bool startMonitor = state.Equals("start", StringComparison.OrdinalIgnoreCase);
            bool stopMonitor = state.Equals("stop", StringComparison.OrdinalIgnoreCase);

            if (!startMonitor && !stopMonitor)
            {
                Console.WriteLine("You must specify 'start' or 'stop', e.g. \"Monitor start\"");
                return;
            }

            if (stopMonitor)
            {
                Console.WriteLine("Monitor stopped");
                // A zero due time fires the callback once immediately; the zero period then stops
                // any further periodic calls.
                m_monitorTimer.Change(0, 0);
                return;
            }
            // Default to 1000 millseconds to start with.
            int milliseconds = 1000;
            // Override with whatever is in the args
            if (args.ArgumentIsPresent("time"))
                args.GetInt32ValueForArgument("time", out milliseconds);

            // Fires at once and then every given number of milliseconds; a time of 0 gives one
            // report and no repeats.
            m_monitorTimer.Change(0, milliseconds);
            Console.WriteLine("Monitor started. Checking every {0} milliseconds", milliseconds);
        }

        /// <summary>
        /// Timer callback on a thread-pool thread: names the thread while it prints GC heap size,
        /// and clears the name in finally so the pooled thread does not keep it.
        /// </summary>
        private static void ShowMonitorInformation(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ShowMonitorInformation");
                Console.WriteLine($"Memory used {MetricUnitsHelper.ToPrefixedBytes(GC.GetTotalMemory(false))}");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ShowMonitorInformation failed with {0}", ex);
                // Rethrowing makes the exception unhandled on the pool thread; otherwise it is
                // only traced.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// The sender is the instance, even though the events are static.
        /// </summary>
        private void RaiseMaximumMemoryUseExceeded()
        {
            MaximumMemoryUseExceeded?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseHighMemoryUse()
        {
            HighMemoryUse?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseNormalMemoryUse()
        {
            ReturnedToNormalMemoryUse?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Allocates num chunks (default 1) of the given size. The long cast keeps the printed
        /// total from overflowing, e.g. 1,000,000,000 bytes times 3 is 3,000,000,000, which is
        /// above Int32.MaxValue.
        /// </summary>
        private void GrabCmd(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("bytes"))
            {
                args.GetInt32ValueForArgument("bytes", out int bytes);
                int numToGrab = 1;
                if (args.ArgumentIsPresent("num"))
                    args.GetInt32ValueForArgument("num", out numToGrab);
                Console.WriteLine("Grabbing {0} chunks of {1}, total {2}", numToGrab, MetricUnitsHelper.ToPrefixedBytes(bytes), MetricUnitsHelper.ToPrefixedBytes((long)bytes * numToGrab));
                // Post-decrement runs the body numToGrab times; a count of zero or less allocates
                // nothing.
                while (numToGrab-- > 0)
                {
                    var chunk = new byte[bytes];
                    m_chunks.Add(chunk);
                }
            }
            else
                Console.WriteLine("You must specify the number of bytes to grab");
        }

        /// <summary>
        /// Frees all chunks unless num is given, in which case the count is capped at the current
        /// number of chunks.
        /// </summary>
        private void FreeCmd(UserArgumentValues args)
        {
            int numToFree = m_chunks.Count;
            if (args.ArgumentIsPresent("num"))
            {
                args.GetInt32ValueForArgument("num", out numToFree);
                if (numToFree > m_chunks.Count)
                    numToFree = m_chunks.Count;
            }

            Console.WriteLine("Freeing {0} chunks...", numToFree);
            long got = 0;
            // Removes the first numToFree chunks, walking downward so each RemoveAt leaves lower
            // indices in place; e.g. 5 chunks and num 2 removes index 1, then index 0, leaving 3.
            // This only drops references; the memory is reclaimed at the next collection.
            for (int i = numToFree - 1; i >= 0; i--)
            {
                got += m_chunks[i].Length;
                m_chunks.RemoveAt(i);
            }
            Console.WriteLine("Freed {0} in total. Now {1} chunks left.", MetricUnitsHelper.ToPrefixedBytes(got), m_chunks.Count);
        }

        /// <summary>
        /// Both arguments are mandatory, so their values are read without presence checks and go
        /// straight to GC.Collect.
        /// </summary>
        private void CollectCmd(UserArgumentValues args)
        {
            args.GetInt32ValueForArgument("generation", out int generation);
            args.GetEnumValueForArgument("mode", out GCCollectionMode mode);
            GC.Collect(generation, mode);
        }

        /// <summary>
        /// Collection counts per generation at the last Memsize poll, used to list which
        /// collections ran between polls.
        /// </summary>
        private static readonly int[] s_gens = new int[GC.MaxGeneration + 1];
        /// <summary>
        /// Auto-reset, so a Set wakes one wait and then clears itself.
        /// </summary>
        private static readonly AutoResetEvent s_waitForMemSize = new AutoResetEvent(false);

        /// <summary>
        /// Reporter loop: every 10 seconds, or when signalled, it samples GC heap size and working
        /// set, traces collections and notable changes, then updates the high, maximum and normal
        /// alarms in that order.
        /// </summary>
        private void Memsize()
        {
            ThreadManager.Add((string)null);
            try
            {
                long prevSize = GC.GetTotalMemory(false);


                while (!LifetimeManagement.ApplicationIsShuttingDown)
                {
                    // EXIT SIGNAL
                    var workingSetChanged = s_waitForMemSize.WaitOne(10000);

                    long size = GC.GetTotalMemory(false);
                    string gcsRan = string.Empty;
                    // Builds entries such as "[0:3][2:1]", meaning three gen 0 and one gen 2
                    // collections since the last poll, then stores the new counts.
                    for (int i = 0; i <= GC.MaxGeneration; i++)
                    {
                        int count = GC.CollectionCount(i);
                        if (count > s_gens[i])
                        {
                            gcsRan = gcsRan + "[" + i + ":" + (count - s_gens[i]) + "]";
                        }
                        s_gens[i] = count;
                    }
                    // Report that memory was freed up (GC was run)
                    if (size < prevSize && s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Freed up {0} {1}", MetricUnitsHelper.ToPrefixedBytes(prevSize - size), gcsRan);
                    // prevSize advances on every poll, so the freed-up trace compares consecutive
                    // polls, unlike the reported baselines below.
                    prevSize = size;
                    // Working set is the physical memory figure, checked against the same
                    // thresholds as GC heap size.
                    long physicalMemoryUse = Process.GetCurrentProcess().WorkingSet64;

                    // Trace when memory use changes notably
                    if (((size > m_lastReportedGcMemory + m_gcMemoryTraceDelta) || (size < m_lastReportedGcMemory - m_gcMemoryTraceDelta)
                         || (physicalMemoryUse > m_lastReportedTotalPhysicalMemoryUsed + m_physicalMemoryTraceDelta)
                         || (physicalMemoryUse < m_lastReportedTotalPhysicalMemoryUsed - m_physicalMemoryTraceDelta)
                        ) | workingSetChanged)
                    {
                        // Reached when either measure moves beyond its delta from the last
                        // reported value, or the wait was signalled; e.g. with a baseline of 500
                        // MB and a delta of 100 MB, it traces above 600 MB or below 400 MB. The
                        // baselines then move to the current values.
                        s_trace.TraceEvent(TraceEventType.Information, 0, "GC memory used {0} total physical memory used {1}", MetricUnitsHelper.ToPrefixedBytes(GC.GetTotalMemory(false)), MetricUnitsHelper.ToPrefixedBytes(physicalMemoryUse));
                        m_lastReportedGcMemory = size;
                        m_lastReportedTotalPhysicalMemoryUsed = physicalMemoryUse;
                    }

                    // Either measure above the high threshold raises HighMemoryUse once and
                    // records the tick used for the maximum grace period.
                    if (size > m_highMemoryUse || physicalMemoryUse > m_highMemoryUse)
                    {
                        if (!m_raisedHighMemoryUse)
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, 0, "Memory use is high. GC memory used is {0}, physical memory used is {1}. Anything above {2} is high.", MetricUnitsHelper.ToPrefixedBytes(size), MetricUnitsHelper.ToPrefixedBytes(physicalMemoryUse), MetricUnitsHelper.ToPrefixedBytes(m_highMemoryUse));
                            m_raisedHighMemoryUse = true;
                            m_raisedHighMemoryUseTicks = Environment.TickCount;
                            RaiseHighMemoryUse();
                        }
                    }

                    // MaximumMemoryUseExceeded needs more than HighMemoryGracePeriodTicks (30,000
                    // ms) since the recorded high-alarm tick; the unchecked int subtraction keeps
                    // the elapsed time right across a TickCount wrap. E.g. with the high alarm at
                    // tick 100,000, a maximum seen at 125,000 gives 25,000 and waits, while at
                    // 131,000 it fires.
                    if (size > m_maximumMemoryUse || physicalMemoryUse > m_maximumMemoryUse)
                    {
                        if (!m_raisedMaximumMemoryUseExceeded)
                        {
                            // If above limits, over a sustained period, raise an event
                            // High limit should be short term
                            if (unchecked(Environment.TickCount - (int)m_raisedHighMemoryUseTicks) > HighMemoryGracePeriodTicks)
                            {
                                s_trace.TraceEvent(TraceEventType.Error, 0, "Maximum memory use exceeded for longer than the grace period. GC memory used {0}, physical memory used {1}. Maximum is {2}.", MetricUnitsHelper.ToPrefixedBytes(size), MetricUnitsHelper.ToPrefixedBytes(physicalMemoryUse), MetricUnitsHelper.ToPrefixedBytes(m_maximumMemoryUse));
                                m_raisedMaximumMemoryUseExceeded = true;
                                RaiseMaximumMemoryUseExceeded();
                            }
                        }
                    }

                    // Memory returned to normal levels
                    if (size < m_normalMemoryUse && physicalMemoryUse < m_normalMemoryUse && m_raisedHighMemoryUse)
                    {
                        // Needs both measures below the normal threshold and a raised high alarm;
                        // clearing the flag and tick lets HighMemoryUse fire again on the next
                        // crossing.
                        s_trace.TraceEvent(TraceEventType.Information, 0, "GC memory use back to {0}, physical memory use is {1}. Below the normal upper level of {2}", MetricUnitsHelper.ToPrefixedBytes(size), MetricUnitsHelper.ToPrefixedBytes(physicalMemoryUse), MetricUnitsHelper.ToPrefixedBytes(m_normalMemoryUse));
                        m_raisedHighMemoryUse = false;
                        m_raisedHighMemoryUseTicks = 0;
                        RaiseNormalMemoryUse();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the reporter thread for good; it is traced, not rethrown.
                s_trace.TraceEvent(TraceEventType.Error, 0, "Memory size reporter thread exits due to {0}", ex);
            }
        }

        /// <summary>
        /// Prints the thresholds, GC mode, per-generation collection counts, and current and peak
        /// memory.
        /// </summary>
        private void ShowCmd()
        {
            Console.WriteLine("Max allowed memory use: {0} High memory use: {1} Normal memory use: {2}", MetricUnitsHelper.ToPrefixedBytes(m_maximumMemoryUse), MetricUnitsHelper.ToPrefixedBytes(m_highMemoryUse), MetricUnitsHelper.ToPrefixedBytes(m_normalMemoryUse));
            Console.WriteLine("Garbage collection in server mode: {0}", GCSettings.IsServerGC);
            Console.WriteLine("Garbage collection latency mode: {0}", GCSettings.LatencyMode);
            Console.Write("Garbage collections runs: ");
            for (int i = 0; i <= GC.MaxGeneration; i++)
                Console.Write("{0}:{1} ", i, GC.CollectionCount(i));
            Console.WriteLine();
            Console.WriteLine("Memory used according to garbage collector: {0}", MetricUnitsHelper.ToPrefixedBytes(GC.GetTotalMemory(false)));
            Console.WriteLine("Total physical memory used: {0}", MetricUnitsHelper.ToPrefixedBytes(Process.GetCurrentProcess().WorkingSet64));
            Console.WriteLine("Maximum physical memory used: {0}", MetricUnitsHelper.ToPrefixedBytes(Process.GetCurrentProcess().PeakWorkingSet64));
            Console.WriteLine("Runtime environment Version: {0}", Environment.Version);
        }

        /// <summary>
        /// Prints the mode read back from GCSettings rather than the one requested.
        /// </summary>
        private void LatencyCmd(UserArgumentValues args)
        {
            args.GetEnumValueForArgument("mode", out GCLatencyMode mode);
            GCSettings.LatencyMode = mode;
            Console.WriteLine("Latency mode set to {0} NOTE THAT ASSIGNER MIGHT CHANGE THIS!", GCSettings.LatencyMode);
        }

        /// <summary>
        /// Detects collections by finalization: each instance is created with no reference held, so
        /// a collection finds it unreachable and queues its finalizer, which creates the next
        /// instance and compares collection counts.
        /// </summary>
        private class GcNotifier
        {
            /// <summary>
            /// Lets the finalizer thread be named once, on its first run.
            /// </summary>
            private static bool s_registeredThread;
            /// <summary>
            /// Separate from s_gens, so this probe and Memsize each track their own deltas.
            /// </summary>
            private static readonly int[] s_notifierGens = new int[GC.MaxGeneration + 1];

            ~GcNotifier()
            {
                // Stops creating probes once shutdown or unload has started, which ends the chain.
                if (Environment.HasShutdownStarted)
                    return;
                if (AppDomain.CurrentDomain.IsFinalizingForUnload())
                    return;
                if (!s_registeredThread)
                {
                    ThreadManager.AddAndSetDebugName("Finalizer");
                    s_registeredThread = true;
                }
                // Somewhat bizarre, allocate another instance of the class,
                // this will resurrect it after first detection that it was collected
                // And so it will finally go the the finalizer thread when it is collected
                // next time.
                new GcNotifier();
                // The loop keeps the highest generation whose count rose since the last
                // finalization; e.g. if the gen 0 and gen 2 counts both rose, the result is 2. A
                // result of -1 means no count changed.
                int generationCollected = -1;
                for (int i = 0; i <= GC.MaxGeneration; i++)
                {
                    int count = GC.CollectionCount(i);
                    if (count > s_notifierGens[i])
                    {
                        generationCollected = i;
                    }
                    s_notifierGens[i] = count;
                }
                // Only collections above gen 1 reach the message callback; gen 0 and gen 1 are
                // traced at Verbose only.
                if (generationCollected == 0 || generationCollected == 1)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "COLLECTED generation {0}", generationCollected);
                }
                else if (generationCollected == -1)
                {
                    // This algorithm does not reliable detect gen 0 collections, as they are short cycle garbage.
                    // Make sure they don't get a message.
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "COLLECTED nothing, just finalizing?");
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "COLLECTED generation {0}", generationCollected);
                    DoMessageCallback($"{ProcessUtil.ExecutableName} collected generation {generationCollected}");
                }
            }

            /// <summary>
            /// Called from the GarbageTest constructor; the object is left unreferenced, so the
            /// next collection finalizes it.
            /// </summary>
            public static void Start()
            {
                new GcNotifier();
            }
        }
        #endregion
    }
}
