/*
 * Starts the program once inside the test process so tests can drive its command interpreter, and
 * can also launch the built program as a separate process when a test needs a fresh start or an
 * exit code. Instance builds the single fixture on first use. Building it sets the home-folder
 * variable, blocks console input and initialises the app. Run touches Instance first, so the app
 * exists before any line is executed. The assembly attribute turns off parallel test runs, because
 * Run swaps the process-wide Console.Out and every test shares one app.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.TalbeVik;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.ControlRoomCore.Tests
{
    /// <summary>
    /// The program, started once in this process as Program.Main starts it, under a home folder of
    /// its own. Its interpreter thread waits on an input that never comes; tests type their lines
    /// through Run and read what the program printed.
    /// </summary>
    public sealed class ProgramFixture
    {
        /// <summary>
        /// Suffixed with the process id so that test runs in different processes get separate
        /// homes. StartTests also hands this folder to a child process so that the child meets this
        /// process's instance lock.
        /// </summary>
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "ControlRoomCoreTests-" + Environment.ProcessId);

        /// <summary>
        /// Lazy runs the private constructor once, on first access, however many tests touch
        /// Instance.
        /// </summary>
        private static readonly Lazy<ProgramFixture> s_instance = new Lazy<ProgramFixture>(() => new ProgramFixture());

        private ProgramFixture()
        {
            // Set before the paths below are taken and before Init runs, so both see this home
            // already in place.
            Environment.SetEnvironmentVariable("CONTROLROOMCORE_HOME", Home);
            Directory.CreateDirectory(Home);
            // Reads from this stream never return, so anything reading the console blocks forever
            // instead of seeing end of input. Commands reach the interpreter only through Run.
            Console.SetIn(new StreamReader(new BlockingStream()));

            var parameters = new InitParameters();
            // The folder for the lock file must exist before Init tries to create the lock there.
            Directory.CreateDirectory(SystemFilePaths.ProductPerUserHiddenDataDir);
            parameters.SetParameter("Instances.InstanceLockFileName", Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, "ControlRoomCore.lock"));
            parameters.SetParameter("DisplaySystemInformation.Required", true);
            parameters.SetParameter("Interpreter.AddExit", true);
            App = new ControlRoomCoreApp();
            App.Init(parameters);
        }

        public static ProgramFixture Instance => s_instance.Value;

        public ControlRoomCoreApp App { get; }

        /// <summary>
        /// Types each line at the prompt and returns what the program printed meanwhile.
        /// </summary>
        public static string Run(params string[] lines)
        {
            // Forces the fixture, and with it the app's initialisation, before the interpreter is
            // used.
            _ = Instance;
            var output = new StringWriter();
            var previous = Console.Out;
            // Console.Out is process-wide, so output written from any thread during the calls is
            // captured too. The finally block restores the old writer even when a line throws.
            Console.SetOut(output);
            try
            {
                foreach (var line in lines)
                {
                    Interp.Instance.ExecuteLine(line);
                }
            }
            finally
            {
                Console.SetOut(previous);
            }

            return output.ToString();
        }

        /// <summary>
        /// Runs the built program as its own process with the given input and home folder.
        /// </summary>
        public static (int ExitCode, string Output) RunProcess(string home, string input, int timeoutMs = 60000, string arguments = "")
        {
            using var process = StartProcess(home, arguments);
            process.StandardInput.Write(input);
            // Closing the pipe after writing the whole input lets the program see end of input
            // after its last line.
            process.StandardInput.Close();
            // Both pipes are drained asynchronously before the wait, so a child that fills one
            // pipe's buffer cannot stall while the test waits for it to exit.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            // Fails the test after timeoutMs (60000 ms by default) instead of hanging. In the
            // returned text, standard output comes before standard error.
            Assert.True(process.WaitForExit(timeoutMs), "The program did not end");
            return (process.ExitCode, output.Result + error.Result);
        }

        public static Process StartProcess(string home, string arguments = "")
        {
            // Runs the program's dll through the dotnet host from the test output folder. The
            // arguments follow a space, which leaves a trailing space when they are empty.
            var startInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ControlRoomCore.dll") + " " + arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // Only the child's environment gets this value, so each child can be given its own
            // home.
            startInfo.Environment["CONTROLROOMCORE_HOME"] = home;
            return Process.Start(startInfo);
        }

        private sealed class BlockingStream : Stream
        {
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => 0; set => throw new NotSupportedException(); }
            public override void Flush() { }
            /// <summary>
            /// Sleeps forever instead of returning 0, because a 0-byte read would tell the reader
            /// that input had ended.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { Thread.Sleep(Timeout.Infinite); return 0; }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
