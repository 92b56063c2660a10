/*
 * Drives the running program's diagnostic commands through ProgramFixture.Run and checks their
 * printed output for queues, profiling, the export report, the garbage-collection helpers and the
 * thread test, first setting up in-process state that a command is expected to report.
 */
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class DiagnosticsTests
    {
        [Fact]
        public void QueueListShowsAQueueAndItsDepth()
        {
            var release = new ManualResetEventSlim();
            // The handler blocks on release, so the worker cannot empty the queue while the list
            // is taken.
            var queue = new PcDataQueue<int>("Diagnostics Test Queue", new SeverityTraceSource("QueueTest"), _ => release.Wait(), ThreadPriority.Normal);
            queue.Enqueue(1);
            queue.Enqueue(2);
            queue.Enqueue(3);

            var output = ProgramFixture.Run("QueueList List -d");
            // Unblocks the handler so the queue's worker is not left waiting after the test.
            release.Set();

            Assert.Contains("Diagnostics Test Queue", output);
            // The worker may already hold the first item when the list runs, so each count shows
            // as 2 or 3.
            Assert.Matches(@"Diagnostics Test Queue\s+[23]\s+[23]\s+Inf\.", output);
        }

        [Fact]
        public void ProfilingShowsStopwatchesAndCounters()
        {
            var stopwatch = new ProfilingStopwatch("TestStopwatch");
            stopwatch.Start();
            stopwatch.Stop();

            var output = ProgramFixture.Run("PROFiling ListSW", "PROFiling ShowSW TestStopwatch", "PROFiling ListC", "PROFiling ShowAllC");

            // One Start/Stop pair shows as count 1.
            Assert.Contains("TestStopwatch: count 1", output);
            Assert.Contains("profiling counters", output);
        }

        [Fact]
        public void ExportReportDumpsItsSections()
        {
            var output = ProgramFixture.Run("ExportReport DumpInfo");

            Assert.Contains("EXPORT REPORT INFO DUMP", output);
            Assert.Contains("Queues", output);
        }

        [Fact]
        public void GarbageGrabsAndFreesMemory()
        {
            // GRAB 1000 2 followed by FREE reports two chunks freed; latency is set back to
            // Interactive last so later tests do not run in Batch mode.
            var output = ProgramFixture.Run("Garbage GRAB 1000 2", "Garbage FREE", "Garbage SETLatency Batch", "Garbage Show", "Garbage SETLatency Interactive");

            Assert.Contains("Freeing 2 chunks", output);
            Assert.Contains("Garbage collection latency mode: Batch", output);
        }

        [Fact]
        public void ThreadTestRunsAndStops()
        {
            var output = ProgramFixture.Run("Threadtest Start", "Threadtest RUntimes", "Threadtest STop");

            Assert.Contains("Highest", output);
            Assert.Contains("Threads stopped", output);
        }
    }
}
