namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// Something which validates virtual MIDI port numbers.
    /// </summary>
    public interface IValidatesVirtualMidiPort
    {
        /// <summary>
        /// Only the contract is given here; bounds and validity come from implementers.
        /// </summary>
        int MinPort { get; }

        int MaxPort { get; }

        int NumPorts { get; }
            
        bool IsValidVirtualPort(int portNumber);
    }
}
