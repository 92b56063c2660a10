/*
 * Implements IMidiInterface as a console logger. Each channel-message callback (note on and off,
 * aftertouch, controller, channel pressure and pitch wheel) writes one pipe-separated line of its
 * arguments. The quarter-frame, retransmit and three SysEx callbacks discard their data. The
 * MidiHandler property only stores what a caller assigns, and nothing in this class reads it.
 */
using System;

namespace PRIRORA.MidiUtilsLib.Diagnostics
{
#region DiagnosticMidiInterface

    public class DiagnosticMidiInterface : IMidiInterface
    {
        #region IMidiInterface Implementation

        public MidiHandler MidiHandler { get; set; }

        public void ReceiveNoteOn(int channel, int note, int velocity)
        {
            // Values are printed as received, with no range check or conversion; channel 0, note
            // 60, velocity 100 prints "NoteOn | channel 0 | note 60 | vel 100".
            Console.WriteLine($"NoteOn | channel {channel} | note {note} | vel {velocity}");
        }

        public void ReceiveNoteOff(int channel, int note, int velocity)
        {
            Console.WriteLine($"NoteOff | channel {channel} | note {note} | vel {velocity}");
        }

        public void ReceiveAfterTouch(int channel, int note, int pressure)
        {
            Console.WriteLine($"AfterTouch | channel {channel} | note {note} | pressure {pressure}");
        }

        public void ReceiveController(int channel, int controller, int value)
        {
            Console.WriteLine($"Controller | channel {channel} | controller {controller} | value {value}");
        }

        public void ReceiveChannelPressure(int channel, int value)
        {
            Console.WriteLine($"ChannelPressure | channel {channel} | value {value}");
        }

        public void ReceivePitchWheel(int channel, int controller, int value)
        {
            Console.WriteLine($"PitchWheel | channel {channel} | controller {controller} | value {value}");
        }

        /// <summary>
        /// Timecode and SysEx payloads are accepted and dropped, so nothing is printed for them.
        /// </summary>
        public void ReceiveQuarterFrame(byte[] data)
        {
        }

        public void ReceiveRetransmit(byte[] data)
        {
        }

        public void ReceiveRealtimeSystemExclusive(byte[] data)
        {
        }

        public void ReceivePriroraSystemExclusive(byte[] data)
        {
        }

        public void ReceiveDawSystemExclusive(byte[] data)
        {
        }

#endregion IMidiInterface Implementation

    }

#endregion DiagnosticMidiInterface

}
