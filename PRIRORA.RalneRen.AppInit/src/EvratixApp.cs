/*
 * Records the host platform once, when the type is first used, then adds an ordered
 * "Evratix.Begin" section of basic startup steps to the base class's top-level init section. Each
 * step takes InitParameters, so a step can be switched or tuned by named parameters.
 * StartInitialisation attaches the virtual lifetime hooks (suspend, resume, lock, unlock, end of
 * init, shutdown), which derived classes override. The static lock-file stream is opened by
 * RestrictInstancesIfRequired and closed by DoShutDownTasks. Further protected steps are for
 * derived classes to place in their own sections: the command interpreter thread, the common
 * commands, creating the assigner, the memory and thread tests, saving ini files and ending init.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using HardwareInformation;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Strings;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.RalneRen.AppInit.Evratix;

/// <summary>
/// EvratixApp is a common initiation class for Evratix applications
/// </summary>
public class EvratixApp : PriroraApp
{
    /// <summary>
    /// Held open to ensure only one instance of the application is running at any one time...
    /// </summary>
    private static FileStream? s_instanceLimitFileSteam;

    /// <summary>
    /// The static constructor runs once before the type is first used. It sets the software
    /// platform before the IsMacOS check below reads it, so the macOS version is only worked out
    /// after the platform is known.
    /// </summary>
    static EvratixApp()
    {
        TalbeVik.ProcessUtil.SetHardwarePlatform(HardwarePlatform.MacIntel);

        // On a host that is none of these three, no software platform is set here, and the macOS
        // branch below is skipped unless the platform was set elsewhere.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.MacOs);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Linux);
        }

        if (TalbeVik.ProcessUtil.SoftwarePlatform.IsMacOS())
        {
            // The version is read from the runtime's OS description text rather than from an API,
            // so it rests wholly on the parsing in DetermineMacOsFromDescription.
            var macOsVersion = DetermineMacOsFromDescription(RuntimeInformation.OSDescription);
            TalbeVik.ProcessUtil.SetMacOsVersion(macOsVersion);

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Running with macOs version {macOsVersion}");
        }
    }

    /// <summary>
    /// Splits the description on spaces, takes the second token, keeps the part before its first
    /// dot and maps that major number to a release. For example, "Darwin 21.3.0 Darwin Kernel ..."
    /// gives the token "21.3.0", then "21", then Monterey. Any failure is traced as an error and
    /// returns Unknown, so callers always get a value and no exception.
    /// </summary>
    private static MacOsVersion DetermineMacOsFromDescription(string osDescription)
    {
// "OSDescription": "Darwin 21.3.0 Darwin Kernel Version 21.3.0: Wed Jan  5 21:37:58 PST 2022; root:xnu-8019.80.24~20/RELEASE_X86_64",

        var split = osDescription.Split(' ');
        // A description without a space yields a single token, so there would be no second token
        // to read.
        if (split.Length > 1)
        {
            var darwin = split[1];

            var darwinSplit = darwin.Split('.');
            if (darwinSplit.Length > 0)
            {
                // A token such as "22.1.0" gives "22"; a token with no dot gives the whole token.
                var darwinMajorVersion = darwinSplit[0];

                // These are exact string compares, so "21" matches but a padded or zero-prefixed
                // form such as "021" falls through.
                if (darwinMajorVersion == "17") return MacOsVersion.HighSierra;
                if (darwinMajorVersion == "18") return MacOsVersion.Mojave;
                if (darwinMajorVersion == "19") return MacOsVersion.Catalina;
                if (darwinMajorVersion == "20") return MacOsVersion.BigSur;
                if (darwinMajorVersion == "21") return MacOsVersion.Monterey;
                if (darwinMajorVersion == "22") return MacOsVersion.Ventura;

                // Any major number outside 17 to 22 is traced here and then falls through to
                // Unknown.
                s_trace.TraceEvent(TraceEventType.Error, 0, "We do not support Darwin major version number " + darwinMajorVersion);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Unable to determine Darwin version from " + darwin);
            }
        }
        else
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "Unable to determine macOs version with OSDesription " + osDescription);
        }

        return MacOsVersion.Unknown;
    }

    /// <summary>
    /// The application assigner...
    /// </summary>
    protected Assigner? Assigner { get; set; }

    /// <summary>
    /// For each application we may have a different order of initialization.  Implemented here are the very basic initializations.
    /// </summary>
    protected override void ConfigureInitOrder()
    {
        // An override that still wants these basic steps can call the base method and then append
        // its own sections after "Evratix.Begin".
        AddCommonInitEntries();
    }

    /// <summary>
    /// Virtual to allow derived class to do something when we want to suspend execution...
    /// </summary>
    protected virtual void DoSuspendTasks(object? sender, EventArgs eventArgs)
    {
        // Attached to the platform OnSuspend event in StartInitialisation. An override that does
        // not call the base method drops this trace line.
        s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoSuspendTasks");
    }

    /// <summary>
    /// Virtual to allow derived class to do something when we want to resume execution...
    /// </summary>
    protected virtual void DoResumeTasks(object? sender, EventArgs eventArgs)
    {
        s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoResumeTasks");
    }

    /// <summary>
    /// Virtual to allow derived class to do something when we want to lock execution...
    /// </summary>
    protected virtual void DoLockTasks(object? sender, EventArgs eventArgs)
    {
        s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoLockTasks");
    }

    /// <summary>
    /// Virtual to allow derived class to do something when we want to unlock execution...
    /// </summary>
    protected virtual void DoUnlockTasks(object? sender, EventArgs eventArgs)
    {
        s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoUnlockTasks");
    }

    /// <summary>
    /// Virtual to allow derived class to do something after the application has ended its initialization
    /// </summary>
    protected virtual void DoEndInitTasks(object? sender, EventArgs eventArgs)
    {
        s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoEndInitTasks");
    }

    /// <summary>
    /// Virtual to allow derived class to do something when the application is about to begin shutting down
    /// </summary>
    protected virtual void DoAboutToBeginShutdownTasks(object? sender, EventArgs eventArgs)
    {
    }

    /// <summary>
    /// Virtual to allow derived class to do something when the application begins shutting down
    /// </summary>
    protected virtual void DoBeginShutDownTasks(object? sender, EventArgs eventArgs)
    {
        // The "as" cast gives null for any other EventArgs type, so "Unknown" is logged instead of
        // an exception being thrown.
        var shuttingDownArgs = eventArgs as LifetimeManagement.InformShuttingDownEventArgs;
        s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoBeginShutDownTasks: Shutdown source " + (shuttingDownArgs?.ShutDownSource.ToString() ?? "Unknown"));
    }

    /// <summary>
    /// Virtual to allow derived class to do something when the application shuts down
    /// </summary>
    protected virtual void DoShutDownTasks(object? sender, EventArgs eventArgs)
    {
        var shuttingDownArgs = eventArgs as LifetimeManagement.InformShuttingDownEventArgs;
        s_trace.TraceEvent(TraceEventType.Information, 0, "EvratixApp.DoShutDownTasks: Shutdown source " + (shuttingDownArgs?.ShutDownSource.ToString() ?? "Unknown"));

        // The stream is null when no lock-file parameter was given or when opening it failed.
        // Closing it releases the exclusive share, so a later instance can open the file.
        if (s_instanceLimitFileSteam != null)
        {
            try
            {
                s_instanceLimitFileSteam.Close();
            }
            catch (Exception ex)
            {
                // A failed close is only traced, so the rest of shutdown handling is not
                // interrupted.
                s_trace.TraceEvent(TraceEventType.Error, 0, "EvratixApp.DoShutDownTasks: Failed to close instance limit file because [" + ex.Message + "]");
            }
        }
    }

    /// <summary>
    /// Start with Evratix
    /// To make derived types initialisation easier to organise.
    /// </summary>
    protected InitSection GetAppBeginInitSection()
    {
        // The lookup uses the same name as AddCommonInitEntries, so it only finds a section after
        // ConfigureInitOrder has added it. The "!" suppresses the null warning without checking.
        return TopLevelInitSection.GetInitSection("Evratix.Begin")!;
    }

    /// <summary>
    /// This is the default order, basic functionality that we need everywhere.  It may be the case that we do not want to use this initialisation order, so override and modify the Init method if so...
    /// </summary>
    private void AddCommonInitEntries()
    {
        // The order matters. Exception handlers come first, so failures in every later step are
        // reported. Culture is set before StartInitialisation raises begin-init. The
        // single-instance check comes before log archiving, tracing and system information, so a
        // refused second instance stops before those steps run.
        var appBeginInitSection = new InitSection("Evratix.Begin");

        appBeginInitSection.AddLast(CreateInitElement("RegisterForUnhandledExceptions", RegisterForUnhandledExceptions));
        appBeginInitSection.AddLast(CreateInitElement("AddMainThreadToThreadManager", AddMainThreadToThreadManager));
        appBeginInitSection.AddLast(CreateInitElement("SetThreadCulture", SetThreadCulture));
        appBeginInitSection.AddLast(CreateInitElement("StartInitialisation", StartInitialisation));
        appBeginInitSection.AddLast(CreateInitElement("InitTelnetAndSeverity", InitTelnetAndSeverity));
        appBeginInitSection.AddLast(CreateInitElement("Restrict To One Instance Per User", RestrictInstancesIfRequired));
        appBeginInitSection.AddLast(CreateInitElement("InitLogFileArchiver", InitLogFileArchiver));
        appBeginInitSection.AddLast(CreateInitElement("BeginTrace", BeginTrace));
        appBeginInitSection.AddLast(CreateInitElement("DisplaySystemInformation", DisplaySystemInformation));
        appBeginInitSection.AddLast(CreateInitElement("RegisterForSystemTimeChanges", RegisterForSystemTimeChanges));

        // The section goes to the end of the top-level list, so sections added by derived classes
        // afterwards run after these basic steps.
        TopLevelInitSection.AddLast(appBeginInitSection);
    }

    /// <summary>
    /// Restriction only applies when "Instances.InstanceLockFileName" is supplied. OpenOrCreate
    /// creates the file if it is missing. FileShare.None makes any other open of the same file fail
    /// while this stream is held.
    /// </summary>
    private void RestrictInstancesIfRequired(InitParameters parameters)
    {
        if (parameters.TryGetParameter("Instances.InstanceLockFileName", out string? instanceLockFileName))
        {
            try
            {
                // Any exception from opening the file, including a bad path or a permission
                // failure, is treated below as another instance holding the lock.
                s_instanceLimitFileSteam = new FileStream(instanceLockFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Another instance of the software is running [" + ex.Message + "], we must terminate here...");
                // The original exception is kept as the inner exception, so the real cause of the
                // open failure stays available to whoever catches this.
                throw new MultipleInstancesForbiddenException("Another instance of the software is running", ex);
            }
        }
    }

    private void RegisterForUnhandledExceptions(InitParameters parameters)
    {
        // Both handlers are static and added with +=, so running this step twice would register
        // them twice and log each exception twice.
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += CurrentDomain_UnobservedTaskException;
    }

    private void SetThreadCulture(InitParameters parameters)
    {
        // DefaultThreadCurrentCulture covers threads that have not set a culture explicitly,
        // including thread-pool threads. The current thread is set separately because it already
        // exists. With en-GB, for example, dates format as day/month/year.
        var en_GB = CultureInfo.CreateSpecificCulture("en-GB");
        CultureInfo.DefaultThreadCurrentCulture = en_GB;
        Thread.CurrentThread.CurrentCulture = en_GB;
    }

    private void StartInitialisation(InitParameters parameters)
    {
        // The handlers are attached before InformBeginInit, so they are already in place for every
        // lifetime event raised from this point on.
        UtilsLib.Platform.LifetimeManagement.OnSuspend += DoSuspendTasks;
        UtilsLib.Platform.LifetimeManagement.OnResume += DoResumeTasks;
        UtilsLib.Platform.LifetimeManagement.OnLock += DoLockTasks;
        UtilsLib.Platform.LifetimeManagement.OnUnlock += DoUnlockTasks;

        UtilsLib.LifetimeManagement.OnEndInit += DoEndInitTasks;
        UtilsLib.LifetimeManagement.OnAboutToBeginShuttingDown += DoAboutToBeginShutdownTasks;
        UtilsLib.LifetimeManagement.OnBeginShutDown += DoBeginShutDownTasks;
        UtilsLib.LifetimeManagement.OnShutDown += DoShutDownTasks;

        UtilsLib.LifetimeManagement.InformBeginInit();
    }

    private void InitLogFileArchiver(InitParameters parameters)
    {
        LogFileArchiver.Init();

        // A null or whitespace result leaves the exclusion list null, so every log is treated the
        // same way when archiving.
        var noArchive = Interp.GetSwitchArgValue(Environment.GetCommandLineArgs(), "-noArchive", true);

        List<string>? doNotArchiveList = null;

        if (!String.IsNullOrWhiteSpace(noArchive))
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "InitLogFileArchiver: Will not archive logfile \"" + noArchive + "\"");
            doNotArchiveList = new List<string> { noArchive };
        }

        // The first argument evaluates to 134,217,728 bytes.
        LogFileArchiver.ArchiveLogs(1024 * 1024 * 128, doNotArchiveList);        //  128M
    }

    private void BeginTrace(InitParameters parameters)
    {
        PriroraApp.s_trace.Begin("Starting ControlRoomCore application....");

        // Assertions get their own severity trace source, named "PriroraAssert", separate from the
        // application trace.
        PriroraAssert.RegisterTraceSource(new Severity.SeverityTraceSource("PriroraAssert"));
    }

    private void DisplaySystemInformation(InitParameters parameters)
    {
        try
        {
            // Nothing is logged unless the parameter exists and is true. Any exception, including
            // one from the hardware query, is traced and swallowed so startup continues.
            if (parameters.TryGetParameter("DisplaySystemInformation.Required", out bool displaySysInf) && displaySysInf)
            {
                s_trace.TraceInformation("GUID: [" + ProductUserGuidSystem.ProductUserGuid + "]");
                s_trace.TraceInformation($"Assembly Version: [{ProcessUtil.AssemblyVersion}]");
                s_trace.TraceInformation("Compiled: [" + ProcessUtil.BuildTime + "]");

                s_trace.TraceInformation("Outer Executable Path: [" + ProcessUtil.OuterExecutablePath + "]");
                // The full executable path and the machine name are only logged in development
                // mode. Retail logs carry only an MD5 hash of the machine name.
                if (ProcessUtil.IsInDevelopmentMode)
                {
                    s_trace.TraceInformation("Executable Path: [" + ProcessUtil.ExecutablePath + "]");
                }
                s_trace.TraceInformation("Executable Name: [" + ProcessUtil.ExecutableName + "]");

                s_trace.TraceInformation($"Process ID: [{ProcessUtil.GetProcessId()}]");

                var fileVersion = ProcessUtil.ExecutableVersionInfo;
                if (fileVersion != null)
                {
                    s_trace.TraceInformation($"Executable Version: [[{fileVersion.ProductVersion}], [{fileVersion.FileVersion}]]");
                }
                else
                {
                    s_trace.TraceInformation("Executable Version: Could not get ExecutableVersionInfo.");
                }

                s_trace.TraceInformation("Execution Mode: [{0}]", (ProcessUtil.IsInDevelopmentMode) ? "Development" : "Retail");
                // Any architecture other than X64 is reported as "32-bit".
                s_trace.TraceInformation("Platform: [{0}]", (ProcessUtil.Architecture == UtilsLib.Architecture.X64) ? "64-bit" : "32-bit");

                if (ProcessUtil.IsInDevelopmentMode)
                {
                    s_trace.TraceInformation("Machine Name: [" + ProcessUtil.MachineName + "]");
                }

                s_trace.TraceInformation("Machine Name Hash: [" + MD5Helpers.ComputeHash(ProcessUtil.MachineName) + "]");
                s_trace.TraceInformation($"OS: [{ProcessUtil.OSVersion}]");
                s_trace.TraceInformation($"Runtime Version: [{Environment.Version}]");
                s_trace.TraceInformation($"Cores: [{Environment.ProcessorCount}]");
                s_trace.TraceInformation("Framework description: [" + RuntimeInformation.FrameworkDescription + "]");
                s_trace.TraceInformation($"OS Architecture: [{RuntimeInformation.OSArchitecture}]");
                s_trace.TraceInformation("OS Description: [" + RuntimeInformation.OSDescription + "]");
                s_trace.TraceInformation($"Processor Architecture: [{RuntimeInformation.ProcessArchitecture}]");

                // The machine information collected here supplies the CPU, GPU and RAM entries
                // logged below. An empty collection simply logs no lines for that device type.
                var machineInfo = MachineInformationGatherer.GatherInformation(true, false);

                s_trace.TraceInformation("CPU Name: [" + machineInfo.Cpu.Name + "]");

                foreach (var gpu in machineInfo.Gpus)
                {
                    s_trace.TraceInformation("GPU Name : [" + gpu.Name + "]");
                    s_trace.TraceInformation("  GPU Driver Date : [" + gpu.DriverDate + "]");
                    s_trace.TraceInformation("  GPU Driver Version : [" + gpu.DriverVersion + "]");
                }

                foreach (var ram in machineInfo.RAMSticks)
                {
                    s_trace.TraceInformation("RAM Name : [" + ram.Name + "]");
                    s_trace.TraceInformation("  RAM Manufacturer: [" + ram.Manufacturer + "]");
                    // Capacity is cast to long before formatting, so the readable size comes from
                    // the long overload.
                    s_trace.TraceInformation("  RAM Capacity: [" + MemoryStrings.GetSizeReadable((long)ram.Capacity) + "]");
                }
            }
        }
        catch (Exception ex)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "DisplaySystemInformation: Encountered exception: {0}", ex);
        }
    }

    private static void RegisterForSystemTimeChanges(InitParameters parameters)
    {
    }

    private static void SystemEvents_TimeChanged(object? sender, EventArgs e)
    {
        // Discards all cached copies of time zone data.
        // Useful when system time zone settings changed and you want to use updated data.
        TimeZoneInfo.ClearCachedData();

        // clear cached regional and language settings (such as date\time formatting patterns, number formatting)
        CultureInfo.CurrentCulture.ClearCachedData();
    }

    /// <summary>
    /// Runs on the "Command Interpreter" thread and blocks inside CmdInterpLoop until the
    /// interpreter returns. Then it raises begin-shutting-down and shutting-down in that order,
    /// both with NormalAppExit, so leaving the interpreter starts application shutdown.
    /// </summary>
    private static void CmdLoop()
    {
        // This registers the calling thread itself with ThreadManager, passing a null name.
        ThreadManager.Add((string?)null);

        Singleton<Interp>.Instance.CmdInterpLoop(Environment.GetCommandLineArgs(), "-B");

        s_trace.TraceEvent(TraceEventType.Error, 0, "EvratixApp:CmdLoop: Loop has exited...");

        UtilsLib.LifetimeManagement.InformBeginShuttingDown(ShutdownSource.NormalAppExit);
        UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.NormalAppExit);
    }

    protected void StartCmdInterp(InitParameters parameters)
    {
        // The exit command is only added when the parameter exists and is true. A missing
        // parameter behaves like false.
        if (parameters.TryGetParameter("Interpreter.AddExit", out bool addExit))
        {
            if (addExit)
            {
                Singleton<Interp>.Instance.AddExitCommand();
            }
        }

        // Because the thread is a background thread, it does not keep the process alive once the
        // foreground threads end.
        var m_cmdLoopThread = new Thread(CmdLoop)
        {
            Name = "Command Interpreter",
            IsBackground = true
        };

        // The thread is registered before Start, so the manager knows about it before any of its
        // code runs.
        ThreadManager.Add(m_cmdLoopThread);

        m_cmdLoopThread.Start();
    }

    protected void AddCommonCommands(InitParameters parameters)
    {
        ListQueues.AddCommands();
        ProfilingInit.AddCommands();

        AddInitialisationCommands();    // Base class

        // The process-utility properties command and VERsion are added to the same interpreter
        // singleton that CmdLoop runs.
        Singleton<Interp>.Instance.AddCmd(new ShowProcessUtilPropertiesCommand().Cmd);
        Singleton<Interp>.Instance.AddCmd(new Cmd("VERsion", "Show version information", VersionCmd));
    }

    private void VersionCmd()
    {
        // ExecutableVersionInfo is dereferenced with "!" here without a null check, unlike in
        // DisplaySystemInformation, so a null value throws when the command runs.
        Console.WriteLine($"{ProcessUtil.ExecutableName} Version: [Product:[[{ProcessUtil.ExecutableVersionInfo!.ProductVersion}] File: [{ProcessUtil.ExecutableVersionInfo!.FileVersion}]] Assembly: [{ProcessUtil.AssemblyVersion}]]");
        Console.WriteLine($"Compiled: [{ProcessUtil.BuildTime}] as [{(ProcessUtil.IsInDevelopmentMode ? "Development" : "Retail")}]");
        Console.WriteLine($"Runtime Version: [{Environment.Version}]");
        Console.WriteLine("Running On: [" + RuntimeInformation.OSDescription + "]");
    }

    protected void InitialiseAssigner(InitParameters parameters)
    {
        // The base CreateAssigner throws NotImplementedException, so any derived class that
        // includes this step must override it.
        Assigner = CreateAssigner(parameters);
    }

    protected virtual Assigner CreateAssigner(InitParameters parameters)
    {
        throw new NotImplementedException("This method must be provided by a derived class.");
    }

    protected void EndInitialisation(InitParameters parameters)
    {
        // Raises OnEndInit, which reaches DoEndInitTasks through the subscription made in
        // StartInitialisation.
        LifetimeManagement.InformEndInit();
    }

    protected void SaveIniFiles(InitParameters parameters)
    {
        IniFileManager.SaveIniFiles();
    }

    protected void ForceGc2(InitParameters parameters)
    {
        GarbageTest.ForceGc2("EvratixApp.Initialisation", true);
    }

    protected void StartThreadTest(InitParameters parameters)
    {
        // The second argument is true only when BuildType equals "Debug" exactly. Each message
        // from the test is forwarded to the status bar as a long-duration debug error.
        new ThreadTest(0, ProcessUtil.BuildType == "Debug").ThreadTestMessageEvent += (sender, message) =>
        {
            StatusBar.SendMessage(new NetworkTypes.DebugErrorMsgEventArgs(message.Message, NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Long));
        };
    }

    protected void StartGarbageTest(InitParameters parameters)
    {
        // Defaults when a parameter is missing: the maximum and high limits are long.MaxValue, so
        // they never trip; normal use is 0; the GC trace delta is 104,857,600 bytes; the physical
        // trace delta is 26,214,400 bytes.
        if (!parameters.TryGetParameter("GarbageTest.MaximumMemoryUse", out long maximumMemoryUse))
        {
            maximumMemoryUse = long.MaxValue;
        }

        if (!parameters.TryGetParameter("GarbageTest.HighMemoryUse", out long highMemoryUse))
        {
            highMemoryUse = long.MaxValue;
        }

        if (!parameters.TryGetParameter("GarbageTest.NormalMemoryUse", out long normalMemoryUse))
        {
            normalMemoryUse = 0;
        }

        if (!parameters.TryGetParameter("GarbageTest.GcMemoryTraceDelta", out long garbageMemoryTraceDelta))
        {
            garbageMemoryTraceDelta = 1024 * 1024 * 100;        //  100M
        }

        if (!parameters.TryGetParameter("GarbageTest.PhysicalMemoryTraceDelta", out long physicalMemoryTraceDelta))
        {
            physicalMemoryTraceDelta = 1024 * 1024 * 25;        //  25M
        }

        // The handler is added to a static event, so each call to this step adds another
        // forwarding handler.
        GarbageTest.GarbageTestMessageCallback += (sender, message) =>
        {
            StatusBar.SendMessage(new NetworkTypes.DebugErrorMsgEventArgs(message.Message, NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Long));
        };

        // The constructor takes the physical delta before the GC delta, which is the reverse of
        // the order they are read in above.
        _ = new GarbageTest(maximumMemoryUse, highMemoryUse, normalMemoryUse, physicalMemoryTraceDelta, garbageMemoryTraceDelta);
    }

    protected void InitGroupDebugging(InitParameters parameters)
    {
    }

    private static void CurrentDomain_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        // Logged as Critical with the full AggregateException, which holds the exceptions of the
        // faulted task.
        s_trace.TraceEvent(TraceEventType.Critical, 0, "Unobserved Task exception: {0}", e.Exception);

        // When the flag is false, marking the exception observed stops the runtime applying its
        // unobserved-task-exception policy to it.
        if (!ProcessUtil.UnhandledExceptionsTerminateProcess)
        {
            e.SetObserved();
        }
    }

    private static void CurrentDomain_UnhandledException(object? sender, UnhandledExceptionEventArgs e)
    {
        // Every unhandled exception is logged as Critical first, whether or not the runtime
        // reports it as terminating.
        s_trace.TraceEvent(TraceEventType.Critical, 0, "Unhandled exception: {0}", e.ExceptionObject);

        // Exit code 1 is only forced when the runtime reports the exception as terminating and
        // UnhandledExceptionsTerminateProcess is false. Otherwise the handler returns after
        // logging.
        if (e.IsTerminating)
        {
            if (!ProcessUtil.UnhandledExceptionsTerminateProcess)
            {
                Environment.Exit(1);
            }
        }
    }
}
