/*
 * Tests how the DAW control manager handles HUI, MCU and MIDI CC ports, by comparing bytes in and
 * out. SetUpPort replaces a test port's MIDI handler with one over a RecordingMidiPort and sets
 * the port's DAW type with the BodgePort command. Receive feeds hex text to that handler as
 * incoming DAW messages. Listen registers callbacks that turn decoded values into short strings.
 * The recorded sends are compared as dash-separated hex followed by the delay after sending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner;
using PRIRORA.MeterSlotsLib;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualMidi;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    /// <summary>
    /// Each test takes DAW ports of its own: the DAW's bytes go into the port's MIDI handler, what
    /// the surface sends is read from the port's MIDI handler.
    /// </summary>
    public class DawControlTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so this ensures the shared fixture exists
        /// before each test body runs.
        /// </summary>
        public DawControlTests()
        {
            _ = ProgramFixture.Instance;
        }

        private static DawControlManager Manager => DawControlManager.TheDawControlManager;

        [Fact]
        public void DawControlCommandsSetAndShowThePortsDawTypes()
        {
            // Port 3 is given a name that is not a DAW type and must stay None; port 33 is one
            // past the 32 valid ports.
            var output = ProgramFixture.Run("DAWcontrol BodgePort 1 ProTools", "DAWcontrol BodgePort 2 LogicPro", "DAWcontrol ShowAll",
                "DAWcontrol ShowPort 2", "DAWcontrol ShowPort 33", "DAWcontrol BodgePort 3 Cakewalk");

            Assert.Contains("Port 1 currently using protocol Pro Tools Master", output);
            // ShowAll lists every port, so port 32, which no command here sets, reports None.
            Assert.Contains("Port 32 currently using protocol None", output);
            Assert.Contains("Port 2 currently set to protocol Logic Pro [Extender].", output);
            Assert.Contains("Invalid MIDI port number 33, valid range is 1..32.", output);
            Assert.Contains("Value recovered for 'DawType' is not a valid PRIRORA.NetworkTypes.DawType", output);
            Assert.Equal(DawType.None, Manager.GetDawPortType(3));
        }

        [Fact]
        public void HuiDecodesLampsFadersRingsMetersDisplaysTimecodeAndPing()
        {
            var (port, sent) = SetUpPort(17, "ProTools");
            // The returned list is filled by the callbacks during Receive, so its order is the
            // order in which messages arrive.
            var received = Listen(17, (DawControlMessage.TcPlay, 0), (DawControlMessage.Fader, 2), (DawControlMessage.ChVPot, 1),
                (DawControlMessage.ChVPotLed, 1), (DawControlMessage.MetersRight, 3), (DawControlMessage.MeterOverloadRight, 3),
                (DawControlMessage.AutoMode, 4), (DawControlMessage.CsLabel2, 0), (DawControlMessage.ChName, 5), (DawControlMessage.Timecode, 0));

            // Twelve messages give the ten strings below; 90 00 00 is the ping, and its reply is
            // the only send asserted at the end.
            Receive(port, "B0 0C 0E", "B0 2C 44", "B0 02 5F", "B0 22 60", "B0 11 45", "A0 03 15", "B0 0C 04", "B0 2C 24", "90 00 00",
                "F0 00 00 66 05 00 12 01 49 6E 73 65 72 74 20 31 2D 34 F7", "F0 00 00 66 05 00 10 05 4B 69 63 6B F7",
                "F0 00 00 66 05 00 11 04 00 13 00 12 00 11 00 F7");

            Assert.Equal(new[]
            {
                "TcPlay 0 On", "Fader 2 0.0", "ChVPot 1 5", "ChVPotLed 1 On", "MetersRight 3 6", "MeterOverloadRight 3 False",
                "AutoMode 4 Latch", "CsLabel2 0 Insert 1-4", "ChName 5 Kick", "Timecode 0 1:02:03:04",
            }, received);
            Assert.Equal(new[] { "90-00-7F / 0" }, sent);
        }

        [Fact]
        public void HuiEncodesSwitchesFadersTouchKnobsAndKeyMacros()
        {
            var (_, sent) = SetUpPort(18, "ProTools");

            // The out flag is true for the solo press and false for the ToStart key macro.
            Manager.SendMessage(18, 2, DawControlMessage.Solo, SwitchDawControlValue.Press, out var soloTally);
            Manager.SendMessage(18, 1, DawControlMessage.Fader, new DoubleDawControlValue(0), out _);
            Manager.SendMessage(18, 1, DawControlMessage.Touched, BoolDawControlValue.True, out _);
            Manager.SendMessage(18, 3, DawControlMessage.ChVPot, new IntDawControlValue(-8), out _);
            Manager.SendMessage(18, 0, DawControlMessage.ToStart, SwitchDawControlValue.Press, out var macroTally);

            Assert.True(soloTally);
            Assert.False(macroTally);
            // Fader 0 on channel 1 goes out as B0-01-5F-B0-21-60, the same low and high bytes that
            // decode to 0.0 on channel 2 in the test above. The ToStart macro is split into two
            // sends, and the first waits 20 ms after sending.
            Assert.Equal(new[]
            {
                "B0-0F-02-B0-2F-43 / 0", "B0-01-5F-B0-21-60 / 0", "B0-0F-01-B0-2F-40 / 0", "B0-43-02 / 0",
                "B0-0F-08-B0-2F-40 / 20", "B0-0F-0F-B0-2F-40-B0-0F-0F-B0-2F-00-B0-0F-08-B0-2F-00 / 0",
            }, sent);
        }

        [Fact]
        public void McuEncodesNotesFadersWithTheDawsLawKnobsAndTheHandshake()
        {
            var (port, sent) = SetUpPort(5, "Nuendo");
            // Setting an MCU type sends one handshake SysEx at once. It is recorded because the
            // handler was replaced before BodgePort, and it is cleared so that only later sends
            // are compared.
            Assert.StartsWith("F0-00-00-66-15-01-50-52-52-30-30-30-35-", sent.Single());
            sent.Clear();

            Manager.SendMessage(5, 2, DawControlMessage.Solo, SwitchDawControlValue.Press, out _);
            Manager.SendMessage(5, 0, DawControlMessage.Fader, new DoubleDawControlValue(0), out _);
            Manager.SendMessage(5, 1, DawControlMessage.ChVPot, new IntDawControlValue(-10), out _);
            Manager.SendMessage(5, 0, DawControlMessage.JogWheel, new IntDawControlValue(8), out _);
            // Each of the three SysEx messages draws one reply. The first two replies both carry
            // the handshake's bytes that follow its command byte, even though the second query's
            // matching bytes end in 36.
            Receive(port, "F0 00 00 66 15 02 50 52 52 30 30 30 35 01 02 03 04 F7", "F0 00 00 66 15 02 50 52 52 30 30 30 36 01 02 03 04 F7",
                "F0 00 00 66 15 13 00 F7");

            // Every send in this test has zero delay, so the suffix is stripped before comparing.
            Assert.Equal(new[]
            {
                "90-0A-7F", "E0-40-64", "B0-11-42", "B0-3C-02",
                "F0-00-00-66-15-03-50-52-52-30-30-30-35-F7", "F0-00-00-66-15-04-50-52-52-30-30-30-35-F7", "F0-00-00-66-15-14-56-31-2E-30-30-F7",
            }, sent.Select(s => s.Replace(" / 0", "")));
        }

        [Fact]
        public void McuDecodesLampsFadersRingsAndTimecode()
        {
            var (port, _) = SetUpPort(6, "ProTools2020");
            var received = Listen(6, (DawControlMessage.TcPlay, 0), (DawControlMessage.Select, 3), (DawControlMessage.Fader, 2),
                (DawControlMessage.MasterFader, 0), (DawControlMessage.ChVPot, 4), (DawControlMessage.TimecodeRaw, 0));

            // Seven messages give seven strings. The raw timecode is a 16-character text, and the
            // second update keeps the earlier 4 in the last place while 12 fills places six and
            // seven.
            Receive(port, "90 5E 7F", "90 1B 01", "E2 00 64", "E8 7F 7F", "B0 34 46", "B0 40 34", "F0 00 00 66 15 10 31 32 F7");

            Assert.Equal(new[]
            {
                "TcPlay 0 On", "Select 3 Flash", "Fader 2 0.0", "MasterFader 0 10.0", "ChVPot 4 6",
                "TimecodeRaw 0 " + "4".PadLeft(16), "TimecodeRaw 0 " + "12".PadLeft(7) + "4".PadLeft(9),
            }, received);
        }

        [Fact]
        public void MidiCcPortSendsControllersAndProgramChanges()
        {
            var (_, sent) = SetUpPort(9, "MidiCcApp");

            // Channel 3, controller 7, value 100 gives B3-07-64: the status byte carries the
            // channel, and 100 is 0x64.
            Manager.SendMessage(9, 3, 7, 100);
            // Sent as one message: bank select MSB (controller 0) set to 1, bank select LSB
            // (controller 0x20) set to 2, then program change 5, all on channel 0.
            Manager.SendProgramChangeMessage(9, 0, 1, 2, 5);

            Assert.Equal(new[] { "B3-07-64 / 0", "B0-00-01-B0-20-02-C0-05 / 0" }, sent);
        }

        [Fact]
        public void DawAssignerFunctionsSendAndReceiveThroughTheirPort()
        {
            var (port, sent) = SetUpPort(21, "ProTools");
            // Strip functions use a regular number mapped from port and strip. The port-wide
            // insert notification uses the port number itself under DawPort_Outs.
            var strip2 = DawPortChanMapping.GetRegular(AssignerRegularity.DawPort_Strips, 21, 2);
            var fader = new Probe(new FunctionId("Fader", AssignerRegularity.DawPort_Strips, strip2, 0));
            var solo = new Probe(new FunctionId("Solo", AssignerRegularity.DawPort_Strips, strip2, 0));
            var vPot = new Probe(new FunctionId("ChVPot", AssignerRegularity.DawPort_Strips, strip2, 0));
            var name = new Probe(new FunctionId("ChName", AssignerRegularity.DawPort_Strips, strip2, 0));
            var insert = new Probe(new FunctionId("Insert", AssignerRegularity.DawPort_Strips, strip2, 0));
            var insertNotify = new Probe(new FunctionId("Insert.InputNotify", AssignerRegularity.DawPort_Outs, 21, 0));
            var meter = new Probe(new FunctionId("Meter", AssignerRegularity.DawPort_Strips, strip2, 0));

            fader.Send(new RealValueEventArgs(0));
            fader.Send(TouchValueEventArgs.TouchOn);
            solo.Send(SwitchValueEventArgs.Press);
            vPot.Send(new DeltaValueEventArgs(10, 100, 10));
            insert.Send(SwitchValueEventArgs.Press);
            Receive(port, "B0 02 5D", "B0 22 20", "B0 0C 02", "B0 2C 43", "B0 12 45", "F0 00 00 66 05 00 10 02 4B 69 63 6B F7", "A0 02 05", "A0 02 5A");

            // The knob turn goes out as one controller message, while fader, touch, solo and
            // insert each send a pair.
            Assert.Equal(new[]
            {
                "B0-02-5F-B0-22-60 / 0", "B0-0F-02-B0-2F-40 / 0", "B0-0F-02-B0-2F-43 / 0", "B0-42-4A / 0", "B0-0F-02-B0-2F-46 / 0",
            }, sent);
            Assert.Equal(-1, fader.Real);
            Assert.Equal(LedStatus.On, solo.Led);
            Assert.Equal(5, ((DawLedRingValueEventArgs)vPot.Shown).LedRingValue);
            Assert.Equal("Kick", ((TextValueEventArgs)name.Shown).TxtValue);
            // Pressing Insert on the strip also shows a Press on the port's Insert.InputNotify
            // function.
            Assert.Equal(SwitchEventType.Press, ((SwitchValueEventArgs)insertNotify.Shown).SwitchValue);
            // The meter function's prepared data holds a left and a right source entry, and
            // MeterSlots reads the level and the overload flag from each one.
            var (leftMeter, rightMeter) = (((MeterPrepareEventArgs)meter.Prepared).SourceInfoList[0].MeterEntry, ((MeterPrepareEventArgs)meter.Prepared).SourceInfoList[1].MeterEntry);
            Assert.Equal((6.0, false, 12.0, true), (MeterSlots.GetRawMeterValue(leftMeter), MeterSlots.GetMeterOverload(leftMeter),
                MeterSlots.GetRawMeterValue(rightMeter), MeterSlots.GetMeterOverload(rightMeter)));
        }

        [Fact]
        public void HuiPluginEditorFollowsTheScribbleStripAndReachesSlotsAndPages()
        {
            var (port, sent) = SetUpPort(25, "ProTools");
            Probe Function(string name) => new Probe(new FunctionId(name, AssignerRegularity.DawPort_Outs, 25, 0));
            var (switchText, vPotText, page, pluginName) = (Function("HuiPluginEditorSwitchText1"), Function("HuiPluginEditorVPotText2"),
                Function("HuiPluginEditorPageInformation"), Function("HuiPluginEditorPluginNameText"));
            var (slot2, slot3, special) = (Function("PluginSlotAccess2"), Function("PluginSlotAccess3"), Function("HuiPluginEditorSpecialMessageText"));

            // The first large display write carries the page and plugin name, and the second
            // carries the switch and knob texts. Page 1/3Sk is expected to show as Page 1 of 3.
            Receive(port, "B0 0C 1C", "B0 2C 40", LargeDisplay(0, "Page 1/3Sk", "EQ 3 Band", "", "   Slot 2"), LargeDisplay(0, "Freq", "", "", "", "", "1.2 kHz"));
            var shown = (Text(switchText).Trim(), Text(vPotText).Trim(), Text(page), Text(pluginName));
            Function("HuiPluginEditorScrollUp").Send(SwitchValueEventArgs.Press);
            slot3.Send(SwitchValueEventArgs.Press);
            Receive(port, "B0 0C 1C", "B0 2C 00", LargeDisplay(0, "Press a ch", "annel stri", "p's INSERT", " switch", "to choose ", "the plug-i", "ns to edit", ""));

            Assert.Equal(("Freq", "1.2 kHz", "Page 1 of 3", "EQ 3 Band"), shown);
            Assert.Equal((LedStatus.On, LedStatus.On), (slot2.Led, slot3.Led));
            // The eight zones are joined into one sentence. The padded " switch" zone leaves three
            // spaces before "to choose", but one is expected, and no trailing spaces remain.
            Assert.Equal("Press a channel strip's INSERT switch to choose the plug-ins to edit", Text(special));
            Assert.Equal(new[]
            {
                "B0-4C-54 / 0", "B0-0F-1C-B0-2F-40 / 0", "B0-0F-1C-B0-2F-00 / 0", "B0-0F-1C-B0-2F-44 / 0", "B0-0F-09-B0-2F-45 / 0", "B0-0F-09-B0-2F-05 / 0",
            }, sent);
        }

        private static string Text(Probe probe) => ((TextValueEventArgs)probe.Shown).TxtValue;

        /// <summary>
        /// A HUI large display SysEx writing the texts, padded to 10 characters, into the zones
        /// from the first one on.
        /// </summary>
        private static string LargeDisplay(int firstZone, params string[] texts)
        {
            // Each zone becomes its number as two hex digits followed by the ASCII hex of its
            // padded text. LargeDisplay(0, "Freq") adds 00 and then Freq plus six spaces in hex.
            // Text longer than 10 characters is not cut.
            var zones = texts.Select((text, i) => $"{firstZone + i:X2}{Convert.ToHexString(System.Text.Encoding.ASCII.GetBytes(text.PadRight(10)))}");
            return "F0 00 00 66 05 00 12" + string.Concat(zones) + "F7";
        }

        private static (MockVirtualMidiPort Port, List<string> Sent) SetUpPort(int portNum, string dawType)
        {
            // The port belongs to the manager; only its handler is replaced, so what the surface
            // sends goes to the recording port.
            Assert.True(VirtualMidiPortManager.Instance.TryGetVirtualMidiPort(portNum, out var virtualPort));
            var port = (MockVirtualMidiPort)virtualPort;
            var recordingPort = new RecordingMidiPort(portNum);
            port.MidiHandler = new MidiHandler(recordingPort);
            // The type is set after the handler swap, so bytes sent on a type change, such as the
            // MCU handshake, are recorded too.
            ProgramFixture.Run($"DAWcontrol BodgePort {portNum} {dawType}");
            return (port, recordingPort.Sent);
        }

        private static List<string> Listen(int portNum, params (DawControlMessage Msg, int Chan)[] messages)
        {
            var received = new List<string>();
            foreach (var (msg, chan) in messages)
            {
                // Each callback formats the value with Show when the decoder calls it, so the list
                // only fills later, during Receive.
                Manager.GetCallbackDawActionHandler(portNum).RegisterCallback(msg, chan, value => received.Add($"{msg} {chan} {Show(value)}"), null);
            }

            return received;
        }

        /// <summary>
        /// Numbers are formatted culture-independently, and LED values index Off, On and Flash by
        /// number. Any type not listed here shows its type name.
        /// </summary>
        private static string Show(DawControlValue value) => value switch
        {
            IntDawControlValue v => v.Value.ToString(CultureInfo.InvariantCulture),
            DoubleDawControlValue v => v.Value.ToString("0.0", CultureInfo.InvariantCulture),
            StringDawControlValue v => v.Value,
            LedDawControlValue v => new[] { "Off", "On", "Flash" }[(int)v.Value],
            BoolDawControlValue v => v.Value.ToString(),
            EnumDawControlValue<DawAutoMode> v => v.Value.ToString(),
            _ => value.GetType().Name,
        };

        private static void Receive(MockVirtualMidiPort port, params string[] messages)
        {
            foreach (var message in messages)
            {
                // Spaces are removed before parsing, so spaced and unspaced hex both work, and
                // each string goes to the handler as one whole message.
                port.MidiHandler.RxSingleMessage(Convert.FromHexString(message.Replace(" ", "")));
            }
        }

        private sealed class RecordingMidiPort : IMidiPort
        {
            public RecordingMidiPort(int index) => Index = index;

            public List<string> Sent { get; } = new List<string>();

            public int Index { get; }

            /// <summary>
            /// Stores the bytes as dash-separated hex plus the delay after sending, for example
            /// B3-07-64 / 0.
            /// </summary>
            public void TxMsg(byte[] data, int msDelayAfterSend = 0) => Sent.Add($"{BitConverter.ToString(data)} / {msDelayAfterSend}");
        }
    }
}
