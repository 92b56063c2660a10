/*
 * Drives tile handling in the running program end to end. Tests create simulated tiles with the
 * TileManager FakeATile command or by presenting a device list, push input frames through the fake
 * connection, and inspect the frames the program sends back. Helpers find a tile by serial, filter
 * the fake's SentFrames by the code in byte 1, compare the payload whose length is byte 2 and
 * which starts at byte 3, and assign throwaway functions to controls to record their inputs.
 * Frames and inputs arrive asynchronously, so checks poll with SimulatedDevices.WaitFor. All tests
 * share one program, and each uses its own serial so tiles from other tests do not interfere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PRIRORA.AssignerLib;
using PRIRORA.CyrefenProperties;
using PRIRORA.DeviceManagement;
using PRIRORA.DravaTra;
using PRIRORA.EvratixComms;
using PRIRORA.NetworkTypes;
using PRIRORA.NorsaRo;
using PRIRORA.PropertyNotification;
using PRIRORA.TempestSerialProtocol;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    /// <summary>
    /// Tiles at the running program: simulated tiles made with FakeATile (TestFakeTileConnection)
    /// or presented by the D2XX stand-in, their controls and functions, and the frames they get.
    /// Type ids: 32 PRIRORA 12 (8 strips), 34 PRIRORA 2 (2 strips), 37 PRIRORA 12 V2 Mx.
    /// </summary>
    public class TileTests
    {
        /// <summary>
        /// Message codes given as raw bytes; Frames matches them against byte 1 of each sent frame.
        /// </summary>
        private const byte SetRgbLedValue = 59;
        private const byte SetRgbLedColour = 56;
        private const byte SetMonoLed = 19;

        /// <summary>
        /// Returns only after the tile's saved configuration holds fader calibration and the tile
        /// has left calibration mode, so every calibration frame has already been sent when a test
        /// starts.
        /// </summary>
        private static EvratixTile FakeTile(string serial, int typeId = 34)
        {
            ProgramFixture.Run($"TileManager FakeATile {typeId} {serial}");
            var tile = Tile(serial);
            Assert.True(tile.IsConnected);
            Assert.True(SimulatedDevices.WaitFor(() => TileConfigurationData.GetOrCreateTileConfigFromSerial(serial).FaderCalibration.Any() && !tile.InFaderCalibrationMode));
            return tile;
        }

        /// <summary>
        /// Yields null when no device has the serial, which the unknown-type check relies on, and
        /// throws if two do.
        /// </summary>
        private static EvratixTile Tile(string serial) =>
            PriroraDeviceManager.Instance.Devices().OfType<EvratixTile>().SingleOrDefault(tile => tile.Serial == serial);

        /// <summary>
        /// The cast holds only for tiles whose connection is the test fake.
        /// </summary>
        private static TestFakeTileConnection Fake(EvratixTile tile) => (TestFakeTileConnection)tile.Connection.DeviceCommunication;

        private static IEnumerable<byte[]> Frames(EvratixTile tile, byte code) => Fake(tile).SentFrames.Where(frame => frame[1] == code);

        /// <summary>
        /// The payload must match exactly. Sent(tile, SetMonoLed, 1, 2, 0, 1) needs frame[2] == 4
        /// and bytes 3 to 6 equal to 1, 2, 0, 1. With no payload it matches only frames whose
        /// length byte is 0.
        /// </summary>
        private static bool Sent(EvratixTile tile, byte code, params byte[] payload) =>
            Frames(tile, code).Any(frame => frame.Skip(3).Take(frame[2]).SequenceEqual(payload));

        /// <summary>
        /// First throws when the tile has no control of that name and otherwise takes the first
        /// match.
        /// </summary>
        private static ControlId Control(EvratixTile tile, string name) => tile.Controls.First(control => control.Id.Name == name).Id;

        /// <summary>
        /// A function the tile's control is assigned to, keeping what the control sends.
        /// </summary>
        private static (EventAssignerFunction Function, List<ValueEventArgs> Inputs) Function(EvratixTile tile, string controlName, DisplayAs displayAs = DisplayAs.Real) =>
            Function(Control(tile, controlName), displayAs);

        /// <summary>
        /// The Guid keeps names unique across calls in the shared program. The list is locked
        /// because InputReceived may be raised on another thread while Received reads it.
        /// </summary>
        private static (EventAssignerFunction Function, List<ValueEventArgs> Inputs) Function(ControlId control, DisplayAs displayAs = DisplayAs.Real)
        {
            var function = new EventAssignerFunction($"TileTest{Guid.NewGuid():N}", AssignerRegularity.Special, 0, 0, displayAs);
            var inputs = new List<ValueEventArgs>();
            function.InputReceived += (sender, e) => { lock (inputs) { inputs.Add(e); } };
            Assigner.TheAssigner.AssignById(control, function);
            return (function, inputs);
        }

        private static bool Received(List<ValueEventArgs> inputs, Func<ValueEventArgs, bool> match)
        {
            // Waits up to 5000 ms for any recorded input to satisfy the predicate.
            return SimulatedDevices.WaitFor(() => { lock (inputs) { return inputs.Any(match); } }, 5000);
        }

        [Fact]
        public void FakeATileConnectsAndListsTheTileOnceAndRefusesUnknownTypes()
        {
            var tile = FakeTile("FAKEINFO", 32);
            Assert.Contains(tile, ((EvratixTileManager)PriroraDeviceManager.Instance).GetDevicesOfType(TileType.PRIRORA12));
            Assert.True(Sent(tile, TempestMessageCodes.CODE_GET_TILE_ID));
            // A second FakeATile for a serial already connected is refused with a message, not a
            // second tile.
            Assert.Contains("There is already a connection to a device with serial FAKEINFO", ProgramFixture.Run("TileManager FakeATile 32 FAKEINFO"));
            // Type 99 is not a known tile type, so no tile with this serial should appear.
            ProgramFixture.Run("TileManager FakeATile 99 FAKEUNKNOWN");
            Assert.Null(Tile("FAKEUNKNOWN"));

            ProgramFixture.Run("TileInfo MONitor");
            // Polls until some trimmed line of the SHOW output equals the tile's instance id.
            Assert.True(SimulatedDevices.WaitFor(() => ProgramFixture.Run("TileInfo SHOW").Split('\n').Any(line => line.Trim() == tile.InstanceId.ToString())));
        }

        [Fact]
        public void ATileOfTheD2xxStandInIsDetectedAndComesBackBySerialAfterItsRemoval()
        {
            // The test expects the last field to come through as tile id 0x21.
            const string device = "USBTILE1:PRIRORA Control I/F:21";
            try
            {
                // Present replaces the whole simulated device list, so TestDevice is kept in it
                // and only the tile entry is added or removed.
                SimulatedDevices.Present(SimulatedDevices.TestDevice + ";" + device);
                Assert.True(SimulatedDevices.WaitFor(() => Tile("USBTILE1")?.IsConnected == true, 30000));
                var tile = Tile("USBTILE1");
                Assert.Equal(0x21, tile.TileId);

                SimulatedDevices.Present(SimulatedDevices.TestDevice);
                Assert.True(SimulatedDevices.WaitFor(() => !tile.IsConnected, 30000));
                SimulatedDevices.Present(SimulatedDevices.TestDevice + ";" + device);
                Assert.True(SimulatedDevices.WaitFor(() => tile.IsConnected, 30000));
                // Reconnecting by serial reuses the same tile object and records its serial as
                // PreviousSerial.
                Assert.Same(tile, Tile("USBTILE1"));
                Assert.Equal("USBTILE1", tile.PreviousSerial);
            }
            finally
            {
                // Restores the list and waits for the disconnect so that later tests do not see
                // this tile; the wait result is ignored.
                SimulatedDevices.Present(SimulatedDevices.TestDevice);
                SimulatedDevices.WaitFor(() => Tile("USBTILE1")?.IsConnected != true, 30000);
            }
        }

        [Fact]
        public void TileManagerCommandsSetBrightnessShowInfoAndWriteTheSerial()
        {
            var tile = FakeTile("FAKECMDS", 37);
            ProgramFixture.Run("TileManager SetBrightnessPercentage 40");
            // The brightness percentage goes out unchanged as the one-byte SurfaceIntensity
            // payload.
            Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, (byte)MessageId.SurfaceIntensity, 40)));

            Assert.Contains("Device Type:[37] Serial:[FAKECMDS] HW Version:[1] Cur FW Version:[100]", ProgramFixture.Run("TileManager GetInfo 37 0"));
            ProgramFixture.Run("TileManager Serial 37 0 NEW1");
            Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, (byte)MessageId.DeviceSerial, (byte)'N', (byte)'E', (byte)'W', (byte)'1')));
            // Index 5 of type 37 is refused with an "out of range" reply.
            Assert.Contains("out of range", ProgramFixture.Run("TileManager GetInfo 37 5"));
        }

        [Fact]
        public void SwitchEncoderAndFaderInputsReachTheAssignedFunctions()
        {
            var tile = FakeTile("FAKEINPUT");
            var fake = Fake(tile);
            var select = Function(tile, "Evratix.Strip.Select");
            var encoder = Function(tile, "Evratix.Strip.Encoder");
            var encoderTouch = Function(tile, "Evratix.Strip.EncoderTouch");
            var fader = Function(tile, "Evratix.Strip.Fader");
            var faderTouch = Function(tile, "Evratix.Strip.FaderTouch");

            fake.SendToHost(TempestMessageCodes.CODE_SWITCH_EVENT, 0, 0, 1);
            // The test expects byte 63 to reach the encoder function as a delta of -1.
            fake.SendToHost(TempestMessageCodes.CODE_ENCODER_DELTA_EVENT, 0, 63);
            fake.SendToHost(TempestMessageCodes.CODE_ENCODER_TOUCH_EVENT, 0, 1);
            fake.SendToHost(TempestMessageCodes.CODE_FADER_TOUCH_EVENT, 0, 1);
            // Bytes 0x00, 0x02 read little-endian give 512, which the fader function should
            // receive as about 0.5.
            fake.SendToHost(TempestMessageCodes.CODE_FADER_POSITION_EVENT, 0, 0x00, 0x02);

            Assert.True(Received(select.Inputs, e => (e as SwitchValueEventArgs)?.SwitchValue == SwitchEventType.Press));
            Assert.True(Received(encoder.Inputs, e => (e as DeltaValueEventArgs)?.DeltaValue == -1));
            Assert.True(Received(encoderTouch.Inputs, e => (e as SwitchValueEventArgs)?.SwitchValue == SwitchEventType.Press));
            Assert.True(Received(faderTouch.Inputs, e => (e as SwitchValueEventArgs)?.SwitchValue == SwitchEventType.Press));
            // A fader touch reaches two places: FaderTouch as a switch press and the Fader
            // function as a TouchValue.
            Assert.True(Received(fader.Inputs, e => (e as TouchValueEventArgs)?.TouchValue == TouchEventType.Touch));
            Assert.True(Received(fader.Inputs, e => e is RealValueEventArgs real && Math.Abs(real.RealValue - 0.5) < 0.01));
        }

        [Fact]
        public void AFaderOnADawFaderFunctionMovesThroughTheDawFaderTableBothWays()
        {
            var tile = FakeTile("FAKEDAWFADER");
            // With this display type, positions are mapped through the fader table and not
            // linearly.
            var fader = Function(tile, "Evratix.Strip.Fader", DisplayAs.SsmLogFaderArcoids);

            Fake(tile).SendToHost(TempestMessageCodes.CODE_FADER_POSITION_EVENT, 0, 0x00, 0x02);
            fader.Function.SendToDisplays(new RealValueEventArgs(0));

            // The same raw position 512 that gives 0.5 in the plain input test arrives here as
            // about -13.15.
            Assert.True(Received(fader.Inputs, e => e is RealValueEventArgs real && Math.Abs(real.RealValue + 13.15) < 0.01));
            // Sending 0 back gives a position for strip 0 between 0x200 and 0x3C0, so the table is
            // applied in the outgoing direction too.
            Assert.True(SimulatedDevices.WaitFor(() => Frames(tile, (byte)MessageId.FaderPosition).Any(frame => frame[3] == 0 && BitConverter.ToUInt16(frame, 4) is > 0x200 and < 0x3C0)));
        }

        [Fact]
        public void FunctionValuesGoOutAsLedRingSegmentMeterAndFaderFrames()
        {
            var tile = FakeTile("FAKEOUTPUT");
            Function(tile, "Evratix.Strip.SelectLed").Function.SendToDisplays(LedValueEventArgs.Create(LedStatus.On, LedColourType.Red));
            Function(tile, "Evratix.Strip.EncoderRing").Function.SendToDisplays(new DawLedRingValueEventArgs(0x23));
            Function(tile, "Evratix.Strip.Meter").Function.SendToDisplays(new IntValueEventArgs(6));
            Function(tile, "Evratix.Strip.Fader").Function.SendToDisplays(new RealValueEventArgs(0.5));

            // The Select LED on strip 0 needs both a colour frame and a value frame.
            Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, SetRgbLedColour, 0, 0, 0x0F, 0xF0) && Sent(tile, SetRgbLedValue, 0, 0, 1)));
            Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, SetMonoLed, 1, 2, 0, 1) && Sent(tile, SetMonoLed, 1, 3, 0, 0)));
            Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, (byte)MessageId.AnalogueMeter, 0, 128)));
            Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, (byte)MessageId.FaderPosition, 0, 0x00, 0x02)));

            // The tile number on the seven-segment display (the LEDs after the two rings),
            // right-aligned: the left digit stays dark below 10.
            var numberSegments = Frames(tile, SetMonoLed).Where(frame => frame[3] == 1 && frame[6] == 1).Select(frame => frame[4]).ToList();
            // Indices 22 to 29 form the left digit, so at least one of them must be lit exactly
            // when TileRegular is 10 or more.
            Assert.Equal(tile.TileRegular >= 10, numberSegments.Any(led => led >= 22 && led < 30));
            Assert.True(numberSegments.Count(led => led >= 30 && led < 38) >= 2);
        }

        [Fact]
        public void TileConfigTestModesDriveTheTestFunctionsLedsAndMeters()
        {
            var tile = FakeTile("FAKETEST");
            // The tile must be listed before the test modes are switched on.
            Assert.True(SimulatedDevices.WaitFor(() => ProgramFixture.Run("TileInfo SHOW").Split('\n').Any(line => line.Trim() == tile.InstanceId.ToString())));
            try
            {
                ProgramFixture.Run("TileConfig TEST Test");
                // Test mode reassigns Select to TileTest.Select, and a press then lights the
                // Select LED on strip 0.
                Assert.True(SimulatedDevices.WaitFor(() => tile.Controls.First(c => c.Id.Name == "Evratix.Strip.Select").Function?.Id.Name == "TileTest.Select"));
                Fake(tile).SendToHost(TempestMessageCodes.CODE_SWITCH_EVENT, 0, 0, 1);
                Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, SetRgbLedColour, 0, 0, 0x0F, 0xF0) && Sent(tile, SetRgbLedValue, 0, 0, 1)));

                ProgramFixture.Run("TileConfig TEST Soak");
                Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, (byte)MessageId.AnalogueMeter, 1, 255) && Sent(tile, SetRgbLedValue, 5, 0, 1)));

                ProgramFixture.Run("TileConfig TEST Mole");
                Assert.Equal(TileTestModeType.ButtonSequential, TestMode.Instance.TestModeState);
            }
            finally
            {
                // Switching to Off in finally keeps a failing step from leaving test mode on for
                // later tests.
                ProgramFixture.Run("TileConfig TEST Off");
            }
            // Leaving test mode gives the Select control back its usual Select function.
            Assert.True(SimulatedDevices.WaitFor(() => tile.Controls.First(c => c.Id.Name == "Evratix.Strip.Select").Function?.Id.Name == "Select"));
            Assert.Equal(TileTestModeType.Off, TestMode.Instance.TestModeState);
        }

        [Fact]
        public void FaderCalibrationStepsTheFadersAndSavesTheirTravelBySerial()
        {
            var tile = FakeTile("FAKECAL");
            // Positions sent for strip 1, read as a little-endian ushort from bytes 4 and 5. The
            // query is lazy and runs on the next line.
            var positions = Frames(tile, (byte)MessageId.FaderPosition).Where(frame => frame[3] == 1).Select(frame => BitConverter.ToUInt16(frame, 4));
            // The stepping must include 0, 511 and 1023 sent back to back.
            Assert.Contains("0,511,1023", string.Join(",", positions));
            Assert.NotEmpty(Frames(tile, (byte)MessageId.CalibrateFaderTouchSensing));
            var saved = TileConfigurationData.GetOrCreateTileConfigFromSerial("FAKECAL").GetFaderCalibrationConfiguration(1);
            // The saved travel for strip 1 equals the fake connection's end stops.
            Assert.Equal((TestFakeTileConnection.BottomEndStop, TestFakeTileConnection.TopEndStop), ((ushort)saved.MinPhysicalPositionToUse, (ushort)saved.MaxPhysicalPositionToUse));
            // The calibration is also persisted to the configuration file under the serial.
            Assert.Contains("FAKECAL", System.IO.File.ReadAllText(System.IO.Path.Combine(ProgramFixture.Home, "Config", "TileConfiguration.xml")));
        }

        [Fact]
        public void SoftKeysMouseScrollAndMediaKeysGoOutAsHidReportsThroughOneTile()
        {
            FakeTile("FAKEHID");
            var softKey = new KeyboardSoftKeyAssignerFunction("TestSoftKey", AssignerRegularity.Special, 0, 0, new[] { "Key" },
                new HidKeyCommand(HidKeyboardModifierKeys.LeftShift, HidKeyboardKeyCode.A));
            Assert.Equal(new[] { "Key" }, new Probe(softKey.Id).Prepared.Legends);
            var keyControl = new AutoEventAssignerControl("TestSoftKeyControl");
            Assigner.TheAssigner.Assign(keyControl, softKey);
            // A press followed by a release should give a key report followed by an all-zero
            // report.
            keyControl.Send(SwitchValueEventArgs.On);
            keyControl.Send(SwitchValueEventArgs.Off);

            var scroll = new AutoEventAssignerControl("TestScrollControl");
            // These functions are looked up by id and not built here.
            Assigner.TheAssigner.AssignById(scroll, new FunctionId("MouseScrollAssignerFunction", AssignerRegularity.Permanent, 0, 0));
            scroll.Send(new ScrollValueEventArgs(3));
            var volumeUp = new AutoEventAssignerControl("TestVolumeUpControl");
            Assigner.TheAssigner.AssignById(volumeUp, new FunctionId("MediaKeysVolumeUp", AssignerRegularity.Permanent, 0, 0));
            volumeUp.Send(SwitchValueEventArgs.Press);

            // Exactly one connected fake tile must have sent the report. Fake tiles from other
            // tests are still connected, so this checks that HID output goes through a single
            // tile.
            bool SentBySomeTile(byte code, params byte[] payload) =>
                PriroraDeviceManager.Instance.Devices().OfType<EvratixTile>().Where(tile => tile.IsConnected && tile.Connection.DeviceCommunication is TestFakeTileConnection)
                    .Count(tile => Sent(tile, code, payload)) == 1;
            Assert.True(SimulatedDevices.WaitFor(() => SentBySomeTile(TempestMessageCodes.CODE_SEND_KEY_CONTROL_PACKET, 0x02, 0x04, 0, 0, 0, 0, 0)
                && SentBySomeTile(TempestMessageCodes.CODE_SEND_KEY_CONTROL_PACKET, 0, 0, 0, 0, 0, 0, 0)));
            // The scroll amount of 3 appears as the last payload byte.
            Assert.True(SimulatedDevices.WaitFor(() => SentBySomeTile(TempestMessageCodes.CODE_SEND_MOUSE_CONTROL_PACKET, 0, 0, 0, 3)));
            Assert.True(SimulatedDevices.WaitFor(() => SentBySomeTile(TempestMessageCodes.CODE_SEND_MEDIA_KEY_CONTROL_PACKET, 1, 0, 0)
                && SentBySomeTile(TempestMessageCodes.CODE_SEND_MEDIA_KEY_CONTROL_PACKET, 0, 0, 0)));
        }

        [Fact]
        public void ARemoteHearsATileViewModelPropertyChangeAndPressesItsSwitch()
        {
            var tile = FakeTile("FAKEREMOTE", 32);
            var identify = $"NucleusXTile{tile.TileRegular}.IdentifyTile";
            // Finds the identify control's numbered name in the assigner's control listing;
            // Groups[1] is empty when nothing matches.
            var control = Regex.Match(ProgramFixture.Run("ASSigner LCons"), $"Name:\"(NucleusXTile\\.IdentifyTile#\\d+)\" Regularity:PerNucleusXTile Regular:{tile.TileRegular} ").Groups[1].Value;
            var (function, inputs) = Function(new ControlId(control, AssignerRegularity.PerNucleusXTile, tile.TileRegular, 0));
            var remote = new MemoryStream();
            // Registers a remote backed by a memory stream, so changes to LedStatus are written to
            // it.
            NotificationManager.Instance.RegisterDependency(new RemoteConnection(remote), 0, new VmPath(identify + ".LedStatus"));

            // Flashing the function's display changes the view model's LedStatus, which is sent to
            // the remote.
            function.SendToDisplays(LedValueEventArgs.Flash);
            NotificationManager.Instance.InvokeMethod(identify + ".SendPress");

            // Each record holds an int32 event type, an int64 path hash and an int32 length,
            // followed by that many bytes of a protobuf-serialised property.
            var reader = new BinaryReader(new MemoryStream(remote.ToArray()));
            var messages = new List<(EMessageEventType, long, LedStatus)>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var (eventType, id) = ((EMessageEventType)reader.ReadInt32(), reader.ReadInt64());
                var value = ProtoBuf.Serializer.Deserialize<CyrefenProperty<LedStatus>>(new MemoryStream(reader.ReadBytes(reader.ReadInt32())));
                messages.Add((eventType, id, value.GetValue()));
            }
            // The last record must be the LedStatus change to Flash, keyed by the hash of its
            // path.
            Assert.Equal((EMessageEventType.ValueChanged, new VmPath(identify + ".LedStatus").GetHash(), LedStatus.Flash), messages.Last());
            // Invoking SendPress on the view model presses the identify control's switch.
            Assert.True(Received(inputs, e => e is SwitchValueEventArgs { SwitchValue: SwitchEventType.Press }));
        }
    }
}
