/*
 * Tests the MIDI layer. It covers virtual port management at the command prompt, receive dispatch
 * from raw bytes to an IMidiInterface, sequence sending in delayed batches, MIDI timecode from
 * quarter frames, full frames and locate, timecode stepping across drop frames and midnight, and
 * UMP to MIDI 1.0 packet translation. RecordingMidiPort and RecordingMidiInterface turn each send
 * or callback into a string, so one assert checks a whole run. Bytes are fed through
 * MockVirtualMidiPort, configured with a mode and a handler before
 * port.MidiHandler.RxSingleMessage is called.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.MidiTimecode;
using PRIRORA.MidiUtilsLib.MidiV2;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.VirtualMidi;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class MidiTests
    {
        public MidiTests()
        {
            // The program's start sets the platform that MidiUtils reads.
            _ = ProgramFixture.Instance;
        }

        [Fact]
        public void VirtualMidiPortManagerCreatesShowsAndSendsToPorts()
        {
            // There are 32 ports at first, and creating port 40 makes 33. Show 40 lists only that
            // port, SendNoteOn sends a fixed Note On, and port 99, never created, is reported as
            // not found.
            var shown = ProgramFixture.Run("VirtualMidiPortManager Show");
            var output = ProgramFixture.Run("VirtualMidiPortManager CreateVirtualMidiPort 40", "VirtualMidiPortManager Show 40",
                "VirtualMidiPortManager SendNoteOn 40", "VirtualMidiPortManager SendNoteOn 99");

            Assert.Contains("There are 32 virtual MIDI ports:", shown);
            Assert.Contains("Name: PRIRORA V-MIDI Port 32", shown);
            Assert.Contains("There are 33 virtual MIDI ports:", output);
            Assert.Contains("Name: PRIRORA V-MIDI Port 40", output);
            Assert.DoesNotContain("Port number 1", output);
            Assert.Contains("Sending message to port PRIRORA.VirtualMidi.MockVirtualMidiPort [Note On: Chan 1 Note 0x2 Velocity 0x3]", output);
            Assert.Contains("MIDI port number 99 not found.", output);
            // The created port's handler has a MIDI interface installed.
            Assert.True(VirtualMidiPortManager.Instance.TryGetVirtualMidiPort(40, out var port) && port.MidiHandler.MidiInterfaceInstalled);
        }

        [Fact]
        public void ReceivedBytesReachTheMatchingCallback()
        {
            var received = new RecordingMidiInterface();
            var port = new MockVirtualMidiPort("Test", 0, new VirtualMidiPortModeInhibitor());
            // The port is configured as In with the recorder as its interface; a later Daw
            // configuration of the same port is refused.
            Assert.True(port.TryConfigurePort(MidiPortMode.In, received));

            // Status bytes carry the channel in the low nibble, so 0x92 is Note On on channel 2
            // and 0xEF is pitch wheel on 15. The three SysEx messages reach the realtime, Prirora
            // and Daw callbacks without F0 and F7. The song-position message and the two-byte Note
            // On log nothing.
            foreach (var message in new[]
                     {
                         new byte[] { 0x92, 60, 100 }, new byte[] { 0x82, 60, 0 }, new byte[] { 0xB0, 7, 127 }, new byte[] { 0xEF, 0, 64 },
                         new byte[] { 0xF0, 0x7F, 0x7F, 0x01, 0xF7 }, new byte[] { 0xF0, 43, 0x01, 0xF7 }, new byte[] { 0xF0, 0x00, 0x66, 0xF7 },
                         new byte[] { 0xF2, 0x10, 0x20 }, new byte[] { 0x90, 60 },
                     })
            {
                port.MidiHandler.RxSingleMessage(message);
            }

            Assert.Equal(new[] { "NoteOn 2 60 100", "NoteOff 2 60 0", "Controller 0 7 127", "PitchWheel 15 0 64", "Realtime 7F7F01", "Prirora 2B01", "Daw 0066" }, received.Log);
            Assert.False(port.TryConfigurePort(MidiPortMode.Daw, received));
        }

        [Fact]
        public void SequenceIsSentInBatchesCutAtDelayMarkers()
        {
            var port = new RecordingMidiPort();
            // The delay-5 marker ends the first batch and becomes its delay. The zero delay does
            // not split anything, so Note Off and Program Change go out together with delay 0.
            var sequence = new MidiSequence(new NoteOnMessage(2, 60, 100), new ControlChangeMessage(0, 7, 127), new PriroraMidiTxDelayMessage(5),
                new NoteOffMessage(2, 60, 0), new PriroraMidiTxDelayMessage(0), new ProgramChangeMessage(1, 3));

            new MidiHandler(port).TxMidiSequence(sequence);

            Assert.Equal(new[] { "92-3C-64-B0-07-7F / 5", "82-3C-00-C1-03 / 0" }, port.Sent);
        }

        [Fact]
        public void QuarterFramesFullFramesAndLocateGiveTimecodes()
        {
            var frames = new List<TimecodeAndFrameRateEventArgs>();
            // Frames arrive through FrameReceived once the MtcHandler is the interface of a
            // Timecode-mode port.
            var mtc = new MtcHandler();
            mtc.FrameReceived += (_, e) => frames.Add(e);
            var port = new MockVirtualMidiPort("Mtc", 0);
            port.TryConfigurePort(MidiPortMode.Timecode, mtc);
            // 01:02:03:04 at 25 fps, one quarter frame per code, running forward and then backward.
            byte[] quarters = { 0x04, 0x10, 0x23, 0x30, 0x42, 0x50, 0x61, 0x72 };
            Action<IEnumerable<byte>> send = codes => codes.ToList().ForEach(b => port.MidiHandler.RxSingleMessage(new byte[] { 0xF1, b }));

            // Eight quarters forward give 01:02:03:04, and four more give 01:02:03:05. The
            // full-frame SysEx reports its own time at 30 drop-frame. Eight quarters backward give
            // 01:02:03:04, and four more give 01:02:03:03. The locate command gives 01:00:00:00 at
            // 30, the only frame flagged as a positional locate. The final forward run adds no
            // frame, since exactly six are expected.
            send(quarters);
            send(quarters.Take(4));
            port.MidiHandler.RxSingleMessage(new byte[] { 0xF0, 0x7F, 0x7F, 0x01, 0x01, 0x4A, 20, 30, 15, 0xF7 });
            send(quarters.Reverse());
            send(quarters.Reverse().Take(4));
            port.MidiHandler.RxSingleMessage(new byte[] { 0xF0, 0x7F, 0x7F, 0x06, 0x44, 0x06, 0x01, 0x61, 0, 0, 0, 0, 0xF7 });
            send(quarters);

            Assert.Equal(new[] { "01:02:03:04 25", "01:02:03:05 25", "10:20:30;15 30 DF", "01:02:03:04 25", "01:02:03:03 25", "01:00:00:00 30" },
                frames.Select(f => $"{f.Timecode} {f.FrameRate}"));
            Assert.Equal(new[] { false, false, false, false, false, true }, frames.Select(f => f.IsPositionalLocate));
        }

        [Fact]
        public void NudgedTimecodeWrapsAndSkipsDroppedFrames()
        {
            // At 30 fps drop-frame, one frame after 23:59:59;29 wraps to midnight. One frame after
            // 00:00:59;29 skips frames 00 and 01 of the new minute to land on ;02, and one frame
            // back returns to 00:00:59;29.
            var timecode = new Timecode(new CFrameRate(30, true), 23, 59, 59, 29);
            timecode.ForwardOneFrame();
            var wrapped = timecode.ToString();
            timecode = new Timecode(new CFrameRate(30, true), 0, 0, 59, 29);
            timecode.ForwardOneFrame();
            var dropped = timecode.ToString();
            timecode.BackOneFrame();

            Assert.Equal(new[] { "00:00:00;00", "00:01:00;02", "00:00:59;29" }, new[] { wrapped, dropped, timecode.ToString() });
        }

        [Fact]
        public void UmpWordsBecomeMidiPackets()
        {
            var translator = new UmpMessageTranslator();
            // Start carries six bytes from offset 0 and End the remaining two from offset 6 of the
            // full list, so together they make one eight-byte SysEx.
            var start = UmpSysExMessageBuilder.MakeUmpSysExMessage(0, UmpSysExStatus.Start, 6, 0, new List<byte> { 0x7F, 0x7F, 0x06, 0x44, 0x06, 0x01 });
            var end = UmpSysExMessageBuilder.MakeUmpSysExMessage(0, UmpSysExStatus.End, 2, 6, new List<byte> { 0x7F, 0x7F, 0x06, 0x44, 0x06, 0x01, 0x61, 0x02 });
            // The words hold a MIDI 1.0 Note On, a Timing Clock F8, and a 64-bit MIDI 2.0 Note On
            // whose second word is 0, followed by the two SysEx messages split into 32-bit words.
            int[] words = { Word(0x20923C64), Word(0x10F80000), Word(0x40903C00), 0,
                            BitConverter.ToInt32(start, 0), BitConverter.ToInt32(start, 4), BitConverter.ToInt32(end, 0), BitConverter.ToInt32(end, 4) };

            var packets = new List<string>();
            // Each call returns how many words it used, and the loop advances by that. Four
            // entries from eight words mean the MIDI 2.0 message yields none and one call joins
            // Start and End into a single packet.
            for (int index = 0; index < words.Length;)
            {
                index += translator.BuildNextMidiPacket(words, index, 7, out var packet);
                packets.Add(packet == null ? "none" : BitConverter.ToString(packet.GetBytes()));
            }

            // In each SysEx first word, type 3 and group 0 come first, then Start or End with its
            // byte count, then the first two data bytes.
            Assert.Equal(Word(0x30167F7F), BitConverter.ToInt32(start, 0));
            Assert.Equal(Word(0x30326102), BitConverter.ToInt32(end, 0));
            Assert.Equal(new[] { "92-3C-64", "F8", "none", "F0-7F-7F-06-44-06-01-61-02-F7" }, packets);
        }

        /// <summary>
        /// A UMP word (most significant byte first on the wire) as the translator reads it on this platform.
        /// </summary>
        private static int Word(uint word) => (int)(MidiUtilsLib.MidiUtils.IsUmpLittleEndian == BitConverter.IsLittleEndian ? word : BinaryPrimitives.ReverseEndianness(word));

        /// <summary>
        /// Records each send as hex bytes and its delay, for example 92-3C-64 / 5.
        /// </summary>
        private sealed class RecordingMidiPort : IMidiPort
        {
            public List<string> Sent { get; } = new List<string>();

            public int Index => 0;

            public void TxMsg(byte[] data, int msDelayAfterSend = 0) => Sent.Add($"{BitConverter.ToString(data)} / {msDelayAfterSend}");
        }

        /// <summary>
        /// Callbacks the tests check log their arguments; the rest log only their name.
        /// </summary>
        private sealed class RecordingMidiInterface : IMidiInterface
        {
            public List<string> Log { get; } = new List<string>();

            public MidiHandler MidiHandler { get; set; }

            public void ReceiveNoteOn(int channel, int note, int velocity) => Log.Add($"NoteOn {channel} {note} {velocity}");

            public void ReceiveNoteOff(int channel, int note, int velocity) => Log.Add($"NoteOff {channel} {note} {velocity}");

            public void ReceiveAfterTouch(int channel, int note, int pressure) => Log.Add("AfterTouch");

            public void ReceiveController(int channel, int controller, int value) => Log.Add($"Controller {channel} {controller} {value}");

            public void ReceiveChannelPressure(int channel, int value) => Log.Add("ChannelPressure");

            public void ReceivePitchWheel(int channel, int controller, int value) => Log.Add($"PitchWheel {channel} {controller} {value}");

            public void ReceiveQuarterFrame(byte[] data) => Log.Add("QuarterFrame");

            public void ReceiveRetransmit(byte[] data) => Log.Add("Retransmit");

            public void ReceiveRealtimeSystemExclusive(byte[] data) => Log.Add("Realtime " + Convert.ToHexString(data));

            public void ReceivePriroraSystemExclusive(byte[] data) => Log.Add("Prirora " + Convert.ToHexString(data));

            public void ReceiveDawSystemExclusive(byte[] data) => Log.Add("Daw " + Convert.ToHexString(data));
        }
    }
}
