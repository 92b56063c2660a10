namespace PRIRORA.DawControl
{
    using System;

    /// <summary>
    /// The consumer (aka owner) of the object that implements this interface is responsible for
    /// acting on a MIDI CC message and (possibly) sending a response.
    /// </summary>
    public interface IMidiCcActionHandler
    {
        /// <summary>
        /// Channel, controller number and value come in as raw MIDI CC fields.
        /// </summary>
        void ExecuteAction(int chan, int midiCc, int value);
        
        // This is the callback that the acting class will call when it wishes to send a MIDI CC message
        // It doesn't contain a port so MIDI CC is essentially single-port
        void RegisterCallback(int chan, int midiCc, Action<int> callback);
    }
}
