/*
 * Exercises device communication both through the running program's console commands, via
 * ProgramFixture.Run, and through the protocol classes directly, against devices declared by
 * SimulatedDevices.Present. Most tests present the test device and wait through
 * SimulatedDevices.WaitFor until the detector lists it. They then compare either the command
 * output with fixed text or the bytes reaching SimulatedDevices.LogFile with fixed frames. A frame
 * on the wire is 0xFF, a code byte, a length byte, the payload and a one-byte sum of code, length
 * and payload. The one test that shortens the detection interval sets it back to 30000 ms in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PRIRORA.Communication.ComPort;
using PRIRORA.SerialFramework;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.ValdaRio;
using Xunit;
using Connection = PRIRORA.TempestSerialProtocol.Connection;
using RxMessage = PRIRORA.TempestSerialProtocol.RxMessage;
using TxMessage = PRIRORA.TempestSerialProtocol.TxMessage;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class DeviceCommunicationTests
    {
        /// <summary>
        /// True once the detector's ShowDetected output names the serial; callers poll it inside
        /// WaitFor because detection runs on its own interval.
        /// </summary>
        private static bool Detected(string serial) => ProgramFixture.Run("DeviceDetector ShowDetected").Contains("Identifier " + serial);

        /// <summary>
        /// Presents only the test device, detects TEST0001 by serial and opens the protocol on it;
        /// the caller owns the open protocol and disposes it through using.
        /// </summary>
        private static PriroraDeviceProtocol OpenTestDevice()
        {
            SimulatedDevices.Present(SimulatedDevices.TestDevice);
            // The fixture instance is read and discarded so that whatever its getter prepares
            // exists before DetectSpecificDevice runs.
            _ = ProgramFixture.Instance;
            var protocol = new PriroraDeviceProtocol(PriroraDeviceDetector.DetectSpecificDevice("TEST0001"));
            Assert.True(protocol.Open());
            return protocol;
        }

        [Fact]
        public void FtdiCommandsWorkOnTheSimulatedDevice()
        {
            SimulatedDevices.Present(SimulatedDevices.TestDevice);
            // Waiting for the detector first means TEST0001 is already known before any FTDI
            // command names it.
            Assert.True(SimulatedDevices.WaitFor(() => Detected("TEST0001")));

            var listing = ProgramFixture.Run("FTDI LibraryVersion", "FTDI GetNumDevices", "FTDI ListDevicesTest", "FTDI ShowDetectorDiagnostics", "FTDI SetCheckDeviceNumInterval 1000");
            var opened = ProgramFixture.Run("FTDI OpenBySerial TEST0001", "FTDI Active", "FTDI ModemStatus TEST0001", "FTDI GetStatus TEST0001",
                "FTDI DriverVersion", "FTDI CyclePort TEST0001", "FTDI ResetDevice TEST0001");
            // This batch must run after the opened batch because it checks behaviour after
            // CloseDevice: the handle is gone, so SetTimeout fails with FT_INVALID_HANDLE.
            var closed = ProgramFixture.Run("FTDI CloseDevice TEST0001", "FTDI Active", "FTDI SetTimeout 100");

            // The simulated driver answers some calls with failures, so the expected text includes
            // failure messages for the library version, the driver version and CyclePort;
            // ResetDevice alone must print no failure.
            Assert.Contains("Failed to get library version.", listing);
            Assert.Contains("Ftdi driver detected 1 device(s).", listing);
            Assert.Contains("Device 0 has serial 'TEST0001', description: 'Test Device'", listing);
            Assert.Contains("FT_ListDevices FT_LIST_NUMBER_ONLY: avg", listing);
            Assert.Matches(@"Serial:TEST0001.*is open True", opened);
            Assert.Contains("CTS : True, DSR : True, RI : False, DCD: False", opened);
            Assert.Contains("Status for device TEST0001 bytes in rx:0, bytes in tx:0", opened);
            Assert.Contains("Failed to get driver version: FT_NOT_SUPPORTED", opened);
            Assert.Contains("Cycle port command returns FT_NOT_SUPPORTED", opened);
            Assert.DoesNotContain("Unable to reset device", opened);
            Assert.Matches(@"Serial:TEST0001.*is open False", closed);
            // With only a read timeout given, the write timeout takes the same 100 ms before the
            // closed handle makes the call fail.
            Assert.Contains("No write timeout specified. Using read timeout value 100ms", closed);
            Assert.Contains("Unable to set timeout for device TEST0001. Error code FT_INVALID_HANDLE", closed);
        }

        [Fact]
        public void DeviceAppearingAndItsRemovalAreDetected()
        {
            var reported = new ManualResetEventSlim();
            SimulatedDevices.Present(SimulatedDevices.TestDevice);
            // The callback fires for devices described as Removable Device, which TEST0002 is
            // below; the event lets the test wait for that report instead of polling.
            PriroraDeviceDetector.RegisterForDeviceInfo("Removable Device", device => reported.Set());
            // The 2000 ms interval stays until the removal is seen: a device gone before the count
            // poll saw it changes no count, so only a timed pass finds that it has gone.
            var diagnostics = ProgramFixture.Run("DeviceDetector SetDetectionInterval 2000", "DeviceDetector ShowDetectorDiagnostics");
            try
            {
                SimulatedDevices.Present(SimulatedDevices.TestDevice + ";TEST0002:Removable Device");
                // 15 s leaves room for several 2000 ms detection passes.
                Assert.True(reported.Wait(15000));
                Assert.True(SimulatedDevices.WaitFor(() => Detected("TEST0002")));
                SimulatedDevices.Present(SimulatedDevices.TestDevice);
                Assert.True(SimulatedDevices.WaitFor(() => !Detected("TEST0002")));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests are not left with the short
                // interval.
                ProgramFixture.Run("DeviceDetector SetDetectionInterval 30000");
            }

            // The diagnostics were captured right after setting the interval, so they report
            // 2000ms.
            Assert.Contains("Search interval: 2000ms", diagnostics);
            Assert.Contains("Ftdi detector diagnostics:", diagnostics);
            Assert.Contains("Com port detector diagnostics:", diagnostics);
        }

        [Fact]
        public void AllocateCountShowsTheTxMessagesInUse()
        {
            // Parses the number in front of "TxMessages currently allocated"; the pattern accepts
            // a minus sign, so a negative count still matches.
            int Count() => int.Parse(Regex.Match(ProgramFixture.Run("TxMessage AllocateCount"), @"(-?\d+) TxMessages currently allocated").Groups[1].Value);
            var before = Count();

            var message = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_ACK);
            var during = Count();
            TxMessage.Return(message);

            // Allocate raises the count by one and Return takes it back, e.g. 5 before, 6 during,
            // 5 after.
            Assert.Equal(before + 1, during);
            Assert.Equal(before, Count());
        }

        [Fact]
        public void SentFrameCarriesItsLengthAndChecksum()
        {
            using var protocol = OpenTestDevice();
            // Remembers the log's current length so only bytes from this send are compared; 0 when
            // the file does not exist yet.
            var logged = File.Exists(SimulatedDevices.LogFile) ? new FileInfo(SimulatedDevices.LogFile).Length : 0;

            var message = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_ACK);
            message.AddUShort(0x1234);
            message.End();
            Assert.True(protocol.Send(message));
            TxMessage.Return(message);
            protocol.Close();

            var written = File.ReadAllBytes(SimulatedDevices.LogFile).Skip((int)logged).ToArray();
            // 0xFF starts the frame, 0x63 is the code, 0x02 the payload length, 0x34 0x12 is
            // 0x1234 low byte first, and the last byte is 0x63+0x02+0x34+0x12 = 0xAB; the 0xFF is
            // not summed.
            Assert.Equal(new byte[] { 0xFF, 0x63, 0x02, 0x34, 0x12, (byte)(0x63 + 0x02 + 0x34 + 0x12) }, written);
        }

        [Fact]
        public void SendMessageWaitForReplyGetsTheReplyOrTimesOut()
        {
            using var protocol = OpenTestDevice();

            // Uses the default timeout; the simulated device answers the firmware-version request
            // with a reply whose first uint is 100.
            var reply = protocol.SendMessageWaitForReply(TempestMessageCodes.CODE_GET_FIRMWARE_VERSION);
            // Only the second call is timed: code 0x70 gets no reply, so the call returns null
            // after waiting its 1000 ms, checked to fall between 1000 and 5000 ms.
            var stopwatch = Stopwatch.StartNew();
            var none = protocol.SendMessageWaitForReply(0x70, 1000);
            stopwatch.Stop();
            protocol.Close();

            Assert.NotNull(reply);
            Assert.Equal(TempestMessageCodes.CODE_GET_FIRMWARE_VERSION, reply.Code);
            Assert.Equal(100u, reply.GetUInt());
            // Return hands the received message back once its fields have been read.
            RxMessage.Return(reply);
            Assert.Null(none);
            Assert.InRange(stopwatch.ElapsedMilliseconds, 1000, 5000);
        }

        [Fact]
        public void ReceivedFrameWithABadChecksumIsRejected()
        {
            // The good frame sums to 3+2+10+20 = 35, and a stray 0x00 before the 0xFF start byte
            // must be skipped.
            var good = new Connection("A", new BytesDriver(0x00, 0xFF, 3, 2, 10, 20, 35)).Receive(1);
            // The same frame with 36 as its sum, one too many, so Receive returns null.
            var bad = new Connection("B", new BytesDriver(0xFF, 3, 2, 10, 20, 36)).Receive(1);

            Assert.NotNull(good);
            Assert.Equal(3, good.Code);
            Assert.Equal(10, good.GetByte());
            RxMessage.Return(good);
            Assert.Null(bad);
        }

        [Fact]
        public void ComPortDetectionTakesOnlyTheBridgePorts()
        {
            // A file at the bridge's path makes the detector see one such port wherever /dev is
            // writable.
            const string bridge = "/dev/tty.SLAB_USBtoUART";
            var created = false;
            try
            {
                File.WriteAllText(bridge, "");
                created = true;
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                // Without rights to /dev only the ports left out are checked.
            }

            try
            {
                Assert.True(new ComPortDeviceDetector().DetectDevices(out var devices));

                // Every port found must be a bridge port, whatever else is in /dev.
                Assert.All(devices, device => Assert.Contains("SLAB_USBtoUART", device.Identifier));
                // The created file must appear exactly once, described as ComDevice; without it,
                // no port at that path may appear.
                Assert.Equal(created ? 1 : 0, devices.Count(device => device.Identifier == bridge && device.Description == "ComDevice"));
            }
            finally
            {
                // Only a file that this test made is deleted.
                if (created)
                {
                    File.Delete(bridge);
                }
            }
        }

        [Fact]
        public void TheRunningProgramReportsTheSimulatedDevice()
        {
            SimulatedDevices.Present(SimulatedDevices.TestDevice);
            var output = new StringBuilder();
            // A separate process with its own empty temp home, kept unique per run by the Guid.
            using var process = ProgramFixture.StartProcess(Path.Combine(Path.GetTempPath(), "ControlRoomCoreTests-devices-" + Guid.NewGuid()));
            // Output lines arrive on another thread, so both appending and reading take the lock
            // on the builder.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            string Output() { lock (output) return output.ToString(); }

            process.StandardInput.WriteLine("FTDI GetNumDevices");
            // Each poll sends another ShowDetected, because one sent before detection finished
            // would show nothing; the check reads all output so far.
            var shown = SimulatedDevices.WaitFor(() =>
            {
                process.StandardInput.WriteLine("DeviceDetector ShowDetected");
                return Output().Contains("Identifier TEST0001");
            });
            // Closing standard input gives the program no more commands; the test then waits up to
            // 60 s for it to exit.
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(60000));

            // The output so far serves as the failure message.
            Assert.True(shown, Output());
            Assert.Contains("Ftdi driver detected 1 device(s).", Output());
            Assert.Contains("Description Test Device", Output());
        }

        /// <summary>
        /// Hands the bytes given to a Connection as if a device had sent them.
        /// </summary>
        private sealed class BytesDriver : CommsDriver
        {
            /// <summary>
            /// Bytes still to be handed out, in the order they were given.
            /// </summary>
            private readonly Queue<byte> m_bytes;

            public BytesDriver(params byte[] bytes)
            {
                m_bytes = new Queue<byte>(bytes);
            }

            /// <summary>
            /// These members report success and discard anything sent, since the tests using this
            /// driver only receive.
            /// </summary>
            public override bool IsRunning => true;
            public override bool Open(string deviceId) => true;
            public override bool Close() => true;
            public override bool Flush() => true;
            public override bool SendMessage(SerialFramework.TxMessage txMessage) => true;

            /// <summary>
            /// Fills the buffer only when the whole request can be met; with too few bytes left it
            /// returns false and consumes nothing, which ends any read past the given frame. The
            /// timeout argument is ignored.
            /// </summary>
            protected override bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutSeconds = 0)
            {
                if (m_bytes.Count < numBytesToRead)
                {
                    return false;
                }
                for (var i = 0; i < numBytesToRead; i++)
                {
                    dataBuffer[i] = m_bytes.Dequeue();
                }
                return true;
            }
        }
    }
}
