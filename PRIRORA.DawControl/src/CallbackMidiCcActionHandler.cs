using System;
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// One MIDI CC port's registrations: the callback for each channel and controller number.
    /// </summary>
    public class CallbackMidiCcActionHandler : IMidiCcActionHandler
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<(int Chan, int MidiCc), Action<int>> m_callbacks = new Dictionary<(int, int), Action<int>>();

        public CallbackMidiCcActionHandler(int portNum)
        {
            PortNum = portNum;
        }

        public int PortNum { get; }

        public void ExecuteAction(int chan, int midiCc, int value)
        {
            Action<int> callback;
            lock (m_lock)
            {
                m_callbacks.TryGetValue((chan, midiCc), out callback);
            }

            callback?.Invoke(value);
        }

        /// <summary>
        /// Replaces an earlier callback for the same channel and controller.
        /// </summary>
        public void RegisterCallback(int chan, int midiCc, Action<int> callback)
        {
            lock (m_lock)
            {
                m_callbacks[(chan, midiCc)] = callback;
            }
        }
    }
}
