namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// Something which validates MIDI Layer numbers.
    /// </summary>
    public interface IValidatesLayer
    {
        /// <summary>
        /// Only the contract is given here; the valid range comes from implementers.
        /// </summary>
        int NumLayers { get; }

        /// <summary>
        /// Is that layer valid?
        /// </summary>
        bool IsValidLayer(int layer);
    }
}
