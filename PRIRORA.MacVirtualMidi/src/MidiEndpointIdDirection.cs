namespace PRIRORA.MacVirtualMidi
{
    /// <summary>
    /// The two endpoints of a virtual port, each with its own unique ID control.
    /// </summary>
    public enum MidiEndpointIdDirection
    {
        Source,
        Destination,
    }
}
