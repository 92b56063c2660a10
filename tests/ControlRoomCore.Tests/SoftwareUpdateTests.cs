/*
 * Tests the update downloader against a local HTTP server. StartServer picks a free loopback port,
 * starts an HttpListener there, points the downloader's host environment variable at it, and
 * serves each request from a handler on a background task. The downloader reports its results
 * through callbacks, so each test turns a callback into a TaskCompletionSource and waits up to 20
 * seconds on it. Disposing the returned Stopper clears the variable and closes the listener.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PRIRORA.TalbeVik.SoftwareUpdate;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    /// <summary>
    /// The update hosts are pointed at a loopback HttpListener for each test.
    /// </summary>
    public class SoftwareUpdateTests
    {
        [Fact]
        public void TheUpdateCheckParsesTheServersJsonAndReportsAnErrorStatus()
        {
            var requests = new ConcurrentQueue<string>();
            // Replies are dequeued in request order. The HTTP status sent is 200 both times; the
            // status the downloader reports comes from the statusCode inside the JSON.
            var replies = new Queue<string>(new[] { "{\"statusCode\": 200, \"body\": \"Update_2.1.zip\"}", "{\"statusCode\": 404, \"body\": \"No such product\"}" });
            using (StartServer(context =>
                   {
                       // The handler runs on the server's task, so requests go into a concurrent
                       // queue.
                       requests.Enqueue(context.Request.Url.PathAndQuery);
                       return Encoding.UTF8.GetBytes(replies.Dequeue());
                   }))
            using (var downloader = new SoftwareUpdateDownloader())
            {
                var software = new SoftwareData("Linux", "ControlRoomCore", "2.0", "guid");
                // Check waits for each result before returning, so the two requests, and their
                // replies, arrive in this order.
                var ok = Check(downloader, software);
                var error = Check(downloader, software);

                Assert.Equal("/software/latest?os=Linux&product=ControlRoomCore&version=2.0&guid=guid", requests.First());
                // On success the error string is empty. On failure the file name is empty and the
                // JSON body becomes the error string.
                Assert.Equal((HttpStatusCode.OK, "", "Update_2.1.zip"), (ok.HttpStatusCode, ok.ErrorString, ok.UpdateFileName));
                Assert.Equal((HttpStatusCode.NotFound, "No such product", ""), (error.HttpStatusCode, error.ErrorString, error.UpdateFileName));
            }
        }

        [Fact]
        public void TheDownloadReportsProgressAndCompletesWithTheFilesBytes()
        {
            // The bytes 0 to 255 repeated, 200000 in all, so a wrong offset or a truncated
            // download would change the compared data.
            var file = Enumerable.Range(0, 200000).Select(i => (byte)i).ToArray();
            var progress = new ConcurrentQueue<int>();
            var completed = new TaskCompletionSource<DownloadDataCompletedData>();
            // Any other path makes the handler return null, which the server sends as a 404.
            using (StartServer(context => context.Request.Url.AbsolutePath == "/Update_2.1.zip" ? file : null))
            using (var downloader = new SoftwareUpdateDownloader())
            {
                downloader.DownloadUpdateFile("Update_2.1.zip", data => progress.Enqueue(data.ProgressPercentage), data => completed.SetResult(data));
                Assert.True(completed.Task.Wait(20000));
            }

            Assert.True(completed.Task.Result.Succeeded, completed.Task.Result.ErrorString);
            Assert.Equal(file, completed.Task.Result.Data);
            // Only the last progress report is checked, and it must be 100.
            Assert.Equal(100, progress.Last());
        }

        private static UpdateCheckCompletedData Check(SoftwareUpdateDownloader downloader, SoftwareData software)
        {
            var completed = new TaskCompletionSource<UpdateCheckCompletedData>();
            // The callback can run on another thread; the TaskCompletionSource hands its data back
            // to the waiting test.
            downloader.CheckForUpdate(software, data => completed.SetResult(data));
            // Fails instead of hanging if no result arrives within 20 seconds.
            Assert.True(completed.Task.Wait(20000));
            return completed.Task.Result;
        }

        /// <summary>
        /// Serves each request with the bytes the handler gives (404 for null) until disposed.
        /// </summary>
        private static IDisposable StartServer(Func<HttpListenerContext, byte[]> handler)
        {
            // Binding to port 0 lets the OS choose a free port. The probe is stopped at once so
            // that the HttpListener can bind to that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Set after the listener has started, so the downloader's first request finds it
            // listening.
            Environment.SetEnvironmentVariable(SoftwareUpdateDownloader.UpdateHostEnvironmentVariable, $"http://127.0.0.1:{port}/");
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    // Blocks until a request arrives. Closing the listener makes this call throw,
                    // which ends the loop.
                    var context = listener.GetContext();
                    var body = handler(context);
                    context.Response.StatusCode = body == null ? 404 : 200;
                    // The length is set before the body is written. A null body is sent as an
                    // empty 404.
                    context.Response.ContentLength64 = body?.Length ?? 0;
                    context.Response.OutputStream.Write(body ?? Array.Empty<byte>());
                    context.Response.Close();
                }
            });
            return new Stopper(() =>
            {
                // Cleared so that later code does not reach for a listener that is about to close.
                Environment.SetEnvironmentVariable(SoftwareUpdateDownloader.UpdateHostEnvironmentVariable, null);
                listener.Close();
            });
        }

        private sealed class Stopper : IDisposable
        {
            private readonly Action m_stop;

            public Stopper(Action stop) => m_stop = stop;

            public void Dispose() => m_stop();
        }
    }
}
