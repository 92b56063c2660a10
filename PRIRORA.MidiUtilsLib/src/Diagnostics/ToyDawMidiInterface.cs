using System;

namespace PRIRORA.MidiUtilsLib.Diagnostics
{
    public class ToyDawMidiInterface : IMidiInterface
    {
        #region Public properties

        public MidiHandler MidiHandler { get; set; }

        #endregion

        #region IMidiInterface members

        public void ReceiveNoteOn(int channel, int note, int velocity)
        {
            // Integers are printed exactly as passed, with no range check: channel 1, note 60,
            // velocity 100 prints "NoteOn | channel 1 | note 60 | vel 100".
            Console.WriteLine("NoteOn | channel {0} | note {1} | vel {2}", channel, note, velocity);
        }

        public void ReceiveNoteOff(int channel, int note, int velocity)
        {
            Console.WriteLine("NoteOff | channel {0} | note {1} | vel {2}", channel, note, velocity);
        }

        public void ReceiveAfterTouch(int channel, int note, int pressure)
        {
            Console.WriteLine("AfterTouch | channel {0} | note {1} | pressure {2}", channel, note, pressure);
        }

        public void ReceiveController(int channel, int controller, int value)
        {
            Console.WriteLine("Controller | channel {0} | controller {1} | value {2}", channel, controller, value);
        }

        /// <summary>
        /// Channel pressure carries a single value and no note, so its line has one fewer field
        /// than the others.
        /// </summary>
        public void ReceiveChannelPressure(int channel, int value)
        {
            Console.WriteLine("ChannelPressure | channel {0} | value {1}", channel, value);
        }

        /// <summary>
        /// Both the controller and value arguments are echoed unchanged, in the same layout as
        /// controller messages.
        /// </summary>
        public void ReceivePitchWheel(int channel, int controller, int value)
        {
            Console.WriteLine("PitchWheel | channel {0} | controller {1} | value {2}", channel, controller, value);
        }

        /// <summary>
        /// These receivers take raw bytes rather than parsed fields; nothing here reads them.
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

        #endregion
    }
}
