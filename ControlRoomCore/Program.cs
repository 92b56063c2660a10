/*
 * Creates the per-user hidden data directory, initialises the ControlRoomCore app with an instance
 * lock, system information and an interpreter Exit command, then blocks until the app signals
 * shutdown.
 */
using System;
using System.IO;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore
{
    public static class Program
    {
        /// <summary>
        /// Starts the application and waits until it shuts down (the interpreter's Exit, or the
        /// end of its input). Exit code 1: another instance is running.
        /// </summary>
        public static int Main(string[] args)
        {
            // Runs first because the instance lock file set below lives in this directory;
            // CreateDirectory does nothing if it already exists.
            Directory.CreateDirectory(SystemFilePaths.ProductPerUserHiddenDataDir);

            var parameters = new InitParameters();
            parameters.SetParameter("Instances.InstanceLockFileName", Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, "ControlRoomCore.lock"));
            parameters.SetParameter("DisplaySystemInformation.Required", true);
            parameters.SetParameter("Interpreter.AddExit", true);
            var traceLevels = Environment.GetEnvironmentVariable("CONTROLROOMCORE_TRACE_LEVELS");
            // A missing or empty variable sets no Severity.TraceLevels parameter at all.
            if (!string.IsNullOrEmpty(traceLevels))
            {
                parameters.SetParameter("Severity.TraceLevels", traceLevels);
            }

            try
            {
                new ControlRoomCoreApp().Init(parameters);
            }
            catch (MultipleInstancesForbiddenException ex)
            {
                Console.Error.WriteLine(ex.Message);
                // Another instance holds the lock, so the message goes to stderr and Main returns
                // without waiting for shutdown.
                return 1;
            }

            // Main returns 0 only after the shutdown event is signalled.
            LifetimeManagement.ApplicationHasShutDownEvent.WaitOne();
            return 0;
        }
    }
}
