/*
 * Keeps one registry of controls and one of functions, each keyed by the 64-bit hash of the item's
 * id, and links a control to a function. Every AssignByName/AssignById overload ends in
 * AssignByIdOrByReference. Controls and functions register and deregister through the internal
 * methods, and each dictionary has its own reader-writer lock. If the control or the function is
 * not registered yet, the assignment is queued. The queue is replayed when
 * LifetimeManagement.OnEndInit fires, and after that a miss is only traced. The constructor also
 * installs the "ASSigner" diagnostic commands and an optional latency manager, which several
 * commands and interface methods forward to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


using PRIRORA.AssignerLib.Diagnostics;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Subclasses supply Location and FindFunction. The base class itself only searches the
    /// functions held in its own dictionary, through FindFunctionLocally.
    /// </summary>
    public abstract class Assigner : IAssignerInternals
    {
        /// <summary>
        /// Guards m_allControls. It uses the default no-recursion policy, so code that holds it
        /// must not take it again on the same thread.
        /// </summary>
        private readonly ReaderWriterLockSlim m_allControlsLock  = new ReaderWriterLockSlim();
        private readonly Dictionary<ulong, AssignerControl> m_allControls;

        /// <summary>
        /// Allows recursion because RegisterFunction calls the overridable
        /// InformServiceOfNewFunction while it still holds the write lock. An override that looks
        /// up a function on that same thread can then take the read lock without an exception.
        /// </summary>
        private readonly ReaderWriterLockSlim m_allFunctionsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly Dictionary<ulong, AssignableFunction> m_allFunctions;
        /// <summary>
        /// Names that can never be registered again. RegisterFunction checks them under a plain
        /// lock on this set, not under m_allFunctionsLock.
        /// </summary>
        private readonly HashSet<string> m_deprecatedFunctionNames;

        /// <summary>
        /// Total elapsed Stopwatch timestamp ticks and the call count. RecordAssignMetrics updates
        /// both with Interlocked, and StatsCmd reads them.
        /// </summary>
        private long m_assignDuration;
        private int  m_assignCount;
        /// <summary>
        /// Set once by the constructor; the assert there fails if a second instance is created.
        /// </summary>
        private static Assigner s_theAssigner;

        /// <summary>
        /// May be null. Every use below goes through a null check or a null-conditional call.
        /// </summary>
        private readonly IAssignerLatencyManager m_latencyManager;

        public abstract ServerLocation Location { get; }

        protected internal abstract AssignableFunction FindFunction(FunctionId functionId);

        /// <summary>
        /// The two sizes only set the initial dictionary capacities. The diagnostics and
        /// dictionaries are set up before s_theAssigner and NoFunction are assigned. Those two are
        /// assigned before the built-in LED functions are constructed, so those constructors
        /// already see TheAssigner set.
        /// </summary>
        protected Assigner(int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager = null, bool singleThreadInput = false)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating instance of Assigner...");
            PriroraAssert.Assert(s_theAssigner == null, "Only one Assigner can be created!");
            if (singleThreadInput)
            {
                AssignableFunction.UseSingleThreadForInput();
            }

            m_latencyManager = latencyManager;
            AddDiagnostics();
            m_allControls   = new Dictionary<ulong, AssignerControl>(controlDictionarySize);
            m_allFunctions  = new Dictionary<ulong, AssignableFunction>(functionDictionarySize);
            m_deprecatedFunctionNames = new HashSet<string>();
            s_theAssigner   = this;
            NoFunction      = new NoAssignerFunction();

            // Two built-in read-only LED functions, LedOff and LedOn, with regular and index 0.
            // The objects are not stored in any field here.
            new ReadonlyLedAssignerFunction("LedOff",
                AssignerRegularity.SystemWide | AssignerRegularity.Private | AssignerRegularity.Global, 0, 0, LedStatus.Off);
            new ReadonlyLedAssignerFunction("LedOn",
                AssignerRegularity.SystemWide | AssignerRegularity.Private | AssignerRegularity.Global, 0, 0, LedStatus.On);

            // Deferred assignments are replayed when initialisation ends. From then on a missing
            // control or function is logged instead of being queued.
            LifetimeManagement.OnEndInit += (sender, e) => { MakeDeferredAssignments(); };
        }

        public static Assigner TheAssigner => s_theAssigner;

        public AssignableFunction NoFunction { get; }

        public event EventHandler<MsgEventArgs> AssignerStatusEvent;

        protected void ReportStatus(MsgEventArgs message)
        {
            // With no subscribers the message is simply dropped.
            AssignerStatusEvent?.Invoke(this, message);
        }

        /// <summary>
        /// Two controls whose ids hash to the same 64-bit value count as duplicates. For a
        /// duplicate, both controls and a stack trace are traced while the lock is held, and the
        /// exception is thrown only after the lock is released.
        /// </summary>
        internal void RegisterControl(AssignerControl assignerControl)
        {
            bool alreadyRegistered;
            ulong key = assignerControl.Id.HashU64;
            m_allControlsLock.EnterWriteLock();
            try
            {
                alreadyRegistered = m_allControls.ContainsKey(key);
                if (!alreadyRegistered)
                {
                    m_allControls.Add(key, assignerControl);
                }
                else
                {
                    var registeredControl = m_allControls[key];
                    s_trace.TraceEvent(TraceEventType.Error, 0, "allControls already contains key {0}", key);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "registered control is {0}", registeredControl);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "new control is {0}", assignerControl);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally { m_allControlsLock.ExitWriteLock(); }
            if (alreadyRegistered)
            {
                throw new InvalidOperationException($"Attempt to add a duplicate control to the assigner! {assignerControl}");
            }
        }

        /// <summary>
        /// controlWasNotRegistered is true when the key was found and removed. A false value leads
        /// to the exception, which is thrown after the write lock is released.
        /// </summary>
        internal void DeregisterControl(AssignerControl assignerControl)
        {
            bool controlWasNotRegistered;
            ulong key = assignerControl.Id.HashU64;
            m_allControlsLock.EnterWriteLock();
            try
            {
                controlWasNotRegistered = m_allControls.ContainsKey(key);
                if (controlWasNotRegistered)
                {
                    m_allControls.Remove(key);
                }
            }
            finally { m_allControlsLock.ExitWriteLock(); }
            if (!controlWasNotRegistered)
            {
                    throw new InvalidOperationException($"Attempt to remove a non-registered Control from the assigner! {assignerControl}");
            }
        }

        /// <summary>
        /// Rejects a deprecated name first, then adds the function under the write lock.
        /// InformServiceOfNewFunction is called while that lock is still held, so the hook runs
        /// once for each successful add and never for a duplicate.
        /// </summary>
        void IAssignerInternals.RegisterFunction(AssignableFunction assignerFunction)
        {
            bool functionAlreadyRegistered;
            ulong key = assignerFunction.Id.HashU64;

            lock (m_deprecatedFunctionNames)
            {
                if (m_deprecatedFunctionNames.Contains(assignerFunction.Id.Name))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot add a Function called \"{0}\" to the Assigner as the name has been used before.", assignerFunction.Id.Name);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                    throw new InvalidOperationException($"Attempt to add a Function with a deprecated name to the assigner! {assignerFunction}");
                }
            }

            m_allFunctionsLock.EnterWriteLock();
            try
            {
                functionAlreadyRegistered = m_allFunctions.ContainsKey(key);
                if (!functionAlreadyRegistered)
                {
                    m_allFunctions.Add(key, assignerFunction);
                    InformServiceOfNewFunction(assignerFunction);
                }
                else
                {
                    var registeredFunction = m_allFunctions[key];
                    s_trace.TraceEvent(TraceEventType.Error, 0, "allfunctions already contains key {0}", key);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "registered function is {0}", registeredFunction);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "new function is {0}", assignerFunction);
                    s_trace.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally { m_allFunctionsLock.ExitWriteLock(); }

            if(functionAlreadyRegistered)
            {
                throw new InvalidOperationException($"Attempt to add a duplicate function to the assigner! {assignerFunction}");
            }

        }

        /// <summary>
        /// Hook for subclasses, called while m_allFunctionsLock is held for write; the base version
        /// does nothing.
        /// </summary>
        protected virtual void InformServiceOfNewFunction(AssignableFunction newFunction)
        {
        }


        /// <summary>
        /// Same pattern as DeregisterControl: functionWasNotRegistered is true when the key was
        /// present and has been removed.
        /// </summary>
        internal void DeregisterFunction(AssignerFunction assignerFunction)
        {
            bool functionWasNotRegistered;
            ulong key = assignerFunction.Id.HashU64;
            m_allFunctionsLock.EnterWriteLock();
            try
            {
                functionWasNotRegistered = m_allFunctions.ContainsKey(key);
                if (functionWasNotRegistered)
                {
                    m_allFunctions.Remove(key);
                }
            }
            finally { m_allFunctionsLock.ExitWriteLock(); }
            if (!functionWasNotRegistered)
            {
                    throw new InvalidOperationException($"Attempt to remove a non-registered function from the assigner! {assignerFunction}");
            }
        }

        /// <summary>
        /// Adding a name twice has no extra effect. A function already registered under the name
        /// stays registered; only later RegisterFunction calls are refused.
        /// </summary>
        public void DeprecateFunctionName(string name)
        {
            lock(m_deprecatedFunctionNames)
                m_deprecatedFunctionNames.Add(name);
        }

        public void Assign(AssignableControl control, AssignableFunction function)
        {
            // Goes straight to the control, with no lookup, deferral, metrics or locking here.
            control.AssignFunction(function);
        }

        /// <summary>
        /// Each AssignByName overload only builds ids from its parts and then forwards to
        /// AssignById.
        /// </summary>
        public void AssignByName(ControlId controlId, string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
        {
            var functionId = new FunctionId(functionName, functionRegularity, functionRegular, functionIndex);
            AssignById(controlId, functionId);
        }
        public void AssignByName(AssignableControl control, string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
        {
            var functionId = new FunctionId(functionName, functionRegularity, functionRegular, functionIndex);
            AssignById(control, functionId);
        }

        public void AssignByName(AssignableControl control, string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex, AssignerFunctionLocation functionLocation)
        {
            // Supplying a location builds a NetworkFunctionId instead of a plain FunctionId.
            var functionId = new NetworkFunctionId(functionName, functionRegularity, functionRegular, functionIndex, functionLocation);
            AssignById(control, functionId);
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, FunctionId functionId)
        {
            var controlId = new ControlId(controlName, controlRegularity, controlRegular, controlIndex);
            AssignById(controlId, functionId);
        }

        public void AssignByName(
            string controlName  , AssignerRegularity controlRegularity  , int controlRegular  , int controlIndex  , 
            AssignableFunction function)
        {
            var controlId = new ControlId(controlName, controlRegularity, controlRegular, controlIndex);
            AssignById(controlId, function);
        }

        /// <summary>
        /// This overload fixes both the control index and the function index at 0.
        /// </summary>
        public void AssignByName(
            string controlName  , AssignerRegularity controlRegularity  , int controlRegular,
            string functionName , AssignerRegularity functionRegularity , int functionRegular)
        {
            var controlId = new ControlId(controlName, controlRegularity, controlRegular, 0);
            var functionId = new FunctionId(functionName, functionRegularity, functionRegular, 0);
            AssignById(controlId, functionId);
        }

        public void AssignByName(
            string controlName   , AssignerRegularity controlRegularity , int controlRegular   , int controlIndex   ,
            string functionName  , AssignerRegularity functionRegularity, int functionRegular  , int functionIndex) 
        {
            var controlId = new ControlId(controlName, controlRegularity, controlRegular, controlIndex);
            var functionId = new FunctionId(functionName, functionRegularity, functionRegular, functionIndex);
            AssignById(controlId, functionId);
        }

        public void AssignById(ControlId controlId, FunctionId functionId)
        {
            AssignByIdOrByReference(controlId, functionId);
        }

        public void AssignById(AssignableControl control, FunctionId functionId)
        {
            // Passing the control reference skips FindControl. Its Id is still passed for tracing
            // and deferral.
            AssignByIdOrByReference(control.Id, functionId, control);
        }

        /// <summary>
        /// Assigns the control to the function found at functionLocation.
        /// </summary>
        public void AssignById(AssignableControl control, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            AssignById(control, new NetworkFunctionId(functionId, functionLocation));
        }

        /// <summary>
        /// Passing the function reference skips FindFunction. Its Id is still carried so that a
        /// deferral or an error trace can name it.
        /// </summary>
        public void AssignById(ControlId controlId, AssignableFunction function)
        {
            AssignByIdOrByReference(controlId, function.Id, null, function);
        }

        /// <summary>
        /// Uses the given references when supplied and looks up by id otherwise. The function is
        /// only sought once the control is found, so when both are missing the request is deferred
        /// as a missing control. For example, if a control asks for a function created later, the
        /// request is queued and then repeated with the stored references on OnEndInit. An
        /// exception is traced with both ids and swallowed unless
        /// ProcessUtil.UnhandledExceptionsTerminateProcess is set.
        /// </summary>
        protected virtual void AssignByIdOrByReference(ControlId controlId, FunctionId functionId, AssignableControl control = null, AssignableFunction assignableFunction = null)
        {
            try
            {
                if ((control ?? FindControl(controlId)) is AssignableControl normalControl)
                {
                    if ((assignableFunction ?? FindFunction(functionId)) is AssignableFunction normalFunction)
                    {
                        Assign(normalControl, normalFunction);
                    }
                    else
                    {
                        // Stores control, not normalControl, so a control that was found by id is
                        // looked up again when the assignment is replayed.
                        DeferAssignmentMissingFunctionOrComplainIfStarted(controlId, functionId, control);
                    }
                }
                else
                {
                    DeferAssignmentMissingControlOrComplainIfStarted(controlId, functionId, assignableFunction);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                   "AssignById FAILED assigning Function:[{0}] -> Control[{1}]",
                                   functionId, controlId);
                s_trace.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        /// <summary>
        /// startTime must come from Stopwatch.GetTimestamp. The difference is in Stopwatch
        /// timestamp ticks, not TimeSpan ticks.
        /// </summary>
        protected void RecordAssignMetrics(long startTime)
        {
            var durationTicks = Stopwatch.GetTimestamp() - startTime;
            Interlocked.Add(ref m_assignDuration, durationTicks);
            Interlocked.Increment(ref m_assignCount);
        }

        /// <summary>
        /// Returns null when no control is registered under that hash.
        /// </summary>
        protected AssignerControl FindControl(ControlId controlId)
        {
            m_allControlsLock.EnterReadLock();
            AssignerControl returnValue;
            try
            {
                m_allControls.TryGetValue(controlId.HashU64, out returnValue);
            }
            finally
            {
                m_allControlsLock.ExitReadLock();
            }

            return returnValue;
        }

        AssignableFunction IAssignerInternals.FindFunctionLocally(string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
        {
            // Hashes the parts directly, so no FunctionId object is built for the lookup.
            return FindFunctionLocally(FunctionId.GetHashCodeU64(functionName, functionRegularity, functionRegular, functionIndex));
        }
        AssignableFunction IAssignerInternals.FindFunctionLocally(FunctionId functionId)
        {
            return FindFunctionLocally(functionId.HashU64);
        }
        /// <summary>
        /// Searches only this instance's dictionary and returns null when the hash is absent.
        /// </summary>
        private AssignableFunction FindFunctionLocally(ulong functionHash)
        {
            m_allFunctionsLock.EnterReadLock();
            AssignableFunction returnValue;
            try
            {
                m_allFunctions.TryGetValue(functionHash, out returnValue);
            }
            finally
            {
                m_allFunctionsLock.ExitReadLock();
            }

            return returnValue;
        }

        /// <summary>
        /// Empty defaults that subclasses may override.
        /// </summary>
        public virtual void DisableInputTimeout()
        {
        }

        public virtual void EnableInputTimeoutAfterDelay()
        {
        }

        /// <summary>
        /// Reads Count without taking m_allControlsLock.
        /// </summary>
        int IAssignerInternals.GetControlDictionarySize()
        {
            return m_allControls.Count;
        }

        int IAssignerInternals.GetFunctionDictionarySize()
        {
            return m_allFunctions.Count;
        }

        /// <summary>
        /// The list is non-null until MakeDeferredAssignments swaps it for null. That null is what
        /// tells the defer methods that initialisation has ended.
        /// </summary>
        private readonly object            m_deferredAssignmentsLock = new object();
        private List<DeferredAssignment>   m_deferredAssignments     = new List<DeferredAssignment>();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Assigner", SourceLevels.Information);

        /// <summary>
        /// Records one assignment that could not be made. It keeps whichever reference was known at
        /// the time, plus both ids for lookup on replay.
        /// </summary>
        private class DeferredAssignment
        {
            public DeferredAssignment(ControlId controlId, FunctionId functionId, AssignableControl control, AssignableFunction assignableFunction)
            {
                ControlId = controlId;
                FunctionId = functionId;
                Control = control;
                AssignableFunction = assignableFunction;
            }

            public ControlId        ControlId          { get; }
            public FunctionId       FunctionId         { get; }
            public AssignableControl Control           { get; }
            public AssignableFunction AssignableFunction { get; }
        }

        /// <summary>
        /// Before initialisation ends the request is queued; afterwards it is only traced as an
        /// error and dropped.
        /// </summary>
        private void DeferAssignmentMissingFunctionOrComplainIfStarted(ControlId controlId, FunctionId functionId, AssignableControl control)
        {
            lock (m_deferredAssignmentsLock)
            {
                if (m_deferredAssignments == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "AssignById could not find function [{0}]",
                                       functionId);
                }
                else
                {
                    m_deferredAssignments.Add(new DeferredAssignment(controlId, functionId, control, null));
                }
            }
        }

        /// <summary>
        /// Same choice as above, for a missing control; the function reference, if one was given,
        /// is kept for the replay.
        /// </summary>
        private void DeferAssignmentMissingControlOrComplainIfStarted(ControlId controlId, FunctionId functionId, AssignableFunction assignableFunction = null)
        {
            lock (m_deferredAssignmentsLock)
            {
                if (m_deferredAssignments == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "AssignById could not find control [{0}]",
                                       controlId);
                }
                else
                {
                    m_deferredAssignments.Add(new DeferredAssignment(controlId, functionId, null, assignableFunction));
                }
            }
        }

        /// <summary>
        /// Swaps the list out under the lock and replays it outside the lock. Each replay re-enters
        /// AssignByIdOrByReference, which can call the defer methods that take the same lock.
        /// Because the field is already null by then, anything still missing during the replay is
        /// logged, not queued again.
        /// </summary>
        private void MakeDeferredAssignments()
        {
            List<DeferredAssignment> assignments;
            lock (m_deferredAssignmentsLock)
            {
                assignments = m_deferredAssignments;
                m_deferredAssignments = null;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "Making deferred assignments...");
            foreach (DeferredAssignment da in assignments)
            {
                // Checks the switch first, so the formatted verbose trace is skipped when it would
                // be discarded anyway.
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Making deferred assignment: Function:[{0}] -> Control:[{1}]",
                                       da.FunctionId, da.ControlId);
                }

                AssignByIdOrByReference(da.ControlId, da.FunctionId, da.Control, da.AssignableFunction);
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "Made {0} deferred assignments.", assignments.Count);
        }

        public CmdLevel CmdLevel { get; private set; }

        /// <summary>
        /// Finds or creates the level by name in the shared Interp, then attaches every command to
        /// it. CmdLevel is therefore set before any command is added.
        /// </summary>
        private void AddDiagnostics()
        {
            CmdLevel = Singleton<Interp>.Instance.FindOrAddLevel("ASSigner", "Assigner diagnostics");

            CmdLevel.AddCmd(new Cmd("STats", "Show some interesting stats.", StatsCmd));
            CmdLevel.AddCmd(new ListLocalFunctionsCommand("LFuncs", "[options] List LOCAL functions (case sensitive). Help for options.", GetFuncs).Cmd);
            CmdLevel.AddCmd(new ListLocalControlsCommand("LCons", "[options] List LOCAL controls (case sensitive). Help for options", GetCons).Cmd);
            CmdLevel.AddCmd(new Cmd("FCHist", "Show function control histogram.", ShowFcHist));
            CmdLevel.AddCmd(new Cmd("LAtency", "Set the latency mode", LatencyModeCmd, 
                    new MandatoryArgument("latency mode", "Latency Mode")));
            CmdLevel.AddCmd(new MakeAssignmentCommand().Cmd);
            CmdLevel.AddCmd(new Cmd("MESSage", "<message> Send a message using the Assigner's status event", MessCmd));
            CmdLevel.AddCmd(new Cmd("Touch", "[-e exclude last] [-n number of functions] Cause the next function actioned to output its details", 
                TouchCmd, new SwitchArgument('e', "excludeLast", "Exclude the last function shown from being shown again"), 
                new SwitchValueArgument('n',"funcNumber","How many functions to output details for")));
            CmdLevel.AddCmd(new Cmd("FIDStats", "Show FunctionId cache stats.", FunctionId.ShowCacheStats));
            CmdLevel.AddCmd(new Cmd("NFIDStats", "Show NetworkFunctionId cache stats.", NetworkFunctionId.ShowCacheStats));
            CmdLevel.AddCmd(new Cmd("ShowTOuched", "Show the (local) assigner functions which are touched", ShowTouchedCmd));

            // The instance is not stored; its constructor registers its own test commands.
            new AssignerVariableTest();
        }

        /// <summary>
        /// Lists only functions that are AssignerFunction and return a non-null TouchedBy set. Each
        /// short surface number is cast to SurfaceId before printing.
        /// </summary>
        private void ShowTouchedCmd()
        {
            Console.WriteLine("Listing all touched functions and the surfaces touching them:");
            foreach (KeyValuePair<ulong, AssignableFunction> nameFunction in m_allFunctions)
            {
                HashSet<short> surfaces = (nameFunction.Value as AssignerFunction)?.TouchedBy();
                if (surfaces != null)
                {
                    var set = new HashSet<SurfaceId>();
                    foreach (short surface in surfaces)
                    {
                        set.Add((SurfaceId)surface);
                    }
                    Console.WriteLine($"Function {nameFunction} touched by {set.ToAllString()}");
                }
            }
        }

        /// <summary>
        /// For example, "Touch -n 3" sets Touch to 3, while no -n, a value that is not a number, or
        /// -2 all set it to 1. The -e switch is applied before the count.
        /// </summary>
        private void TouchCmd(UserArgumentValues args)
        {
            if (args.ArgumentIsPresent("excludeLast"))
                AssignableFunction.ExcludeLastShownFromTouchTerminalCommand();

            if (args.GetInt32ValueForArgument("funcNumber", out int funcNumber) && funcNumber>=0)
            {
                AssignableFunction.Touch = funcNumber;
            }
            else
            {
                AssignableFunction.Touch = 1;
            }
        }

        /// <summary>
        /// Sends everything after the command word to AssignerStatusEvent subscribers as an info
        /// message.
        /// </summary>
        private void MessCmd()
        {
            string message = Singleton<Interp>.Instance.RestOfLine();
            Console.WriteLine("Sending message \"{0}\"", message);
            ReportStatus(new InfoMsgEventArgs(message));
        }

        /// <summary>
        /// The averages cover only calls that went through RecordAssignMetrics. The average is the
        /// total converted to milliseconds and then divided by m_assignCount.
        /// </summary>
        protected virtual void StatsCmd()
        {
            Console.WriteLine("Assigner stats:");
            if (m_latencyManager != null)
            {
                m_latencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("  No latency manager installed...");
            }
            Console.WriteLine($"  Number of controls [{m_allControls.Count}]");
            Console.WriteLine($"  Number of functions [{m_allFunctions.Count}]");
            Console.WriteLine($"  Number of calls to assign by name [{m_assignCount}]");
            Console.WriteLine($"  Average time taken for assign by name [{m_assignDuration.TimestampTicksToMilliseconds()/m_assignCount}ms]");
            Console.WriteLine($"  Total time according to stopwatch [{m_assignDuration.TimestampTicksToMilliseconds()}ms]");
        }

        /// <summary>
        /// A null filter returns every function. Otherwise the filter receives the whole set and
        /// its result is copied to an array.
        /// </summary>
        private AssignableFunction[] GetFuncs(ResultOutput.Filter<AssignableFunction> filter)
        {
            lock (m_allFunctions)
            {
                IEnumerable<AssignableFunction> all = m_allFunctions.Values.AsEnumerable();
                return filter == null ? all.ToArray() : filter(all).ToArray();
            }
        }

        /// <summary>
        /// Same as GetFuncs, for the registered controls.
        /// </summary>
        private AssignableControl[] GetCons(ResultOutput.Filter<AssignableControl> filter)
        {
            lock (m_allControls)
            {
                IEnumerable<AssignableControl> all = m_allControls.Values.AsEnumerable();
                return filter == null ? all.ToArray() : filter(all).ToArray();
            }
        }

        /// <summary>
        /// Bucket i counts functions that have i controls, and 31 or more all share the last
        /// bucket. A function with 45 controls therefore adds one to bucket 31.
        /// </summary>
        private void ShowFcHist()
        {
            var fcHist = new int[32];
            lock (m_allFunctions)
            {
                foreach (AssignableFunction af in m_allFunctions.Values)
                {
                    int i = Math.Min(af.NumControls, 31);
                    fcHist[i]++;
                }
            }

            Console.WriteLine("Num controls per function histogram:");
            for (int i = 0; i < fcHist.Length; i++)
            {
                Console.WriteLine(i + " " + fcHist[i]);
            }
        }

        /// <summary>
        /// Parses the "latency mode" argument as an AssignerLatencyMode, applies it, and prints the
        /// manager's state.
        /// </summary>
        private void LatencyModeCmd(UserArgumentValues args)
        {
            args.GetEnumValueForArgument("latency mode", out AssignerLatencyMode latencyMode);
            if (m_latencyManager != null)
            {
                m_latencyManager.SetAssignerLatencyMode(latencyMode);
                Console.WriteLine("Assigner Latency Mode Set:");
                m_latencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("No latency manager installed for this Assigner.");
            }
        }

        /// <summary>
        /// Does nothing when no latency manager was supplied.
        /// </summary>
        internal void LowLatency(string requester)
        {
            m_latencyManager?.LowLatency(requester);
        }

        void IAssignerInternals.SetAssignerLatencyMode(AssignerLatencyMode latencyMode)
        {
            m_latencyManager?.SetAssignerLatencyMode(latencyMode);
        }

        AssignerLatencyMode IAssignerInternals.GetAssignerLatencyMode()
        {
            // With no latency manager the mode reads as Normal.
            return m_latencyManager?.GetAssignerLatencyMode() ?? AssignerLatencyMode.Normal;
        }

    }
}
