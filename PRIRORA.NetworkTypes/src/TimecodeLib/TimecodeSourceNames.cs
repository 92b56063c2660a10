using System;

namespace PRIRORA.NetworkTypes.TimecodeLib
{

    /// <summary>
    /// An enumeration to describe the timecode sources available to the transport engine.
    /// </summary>
    [Flags]
    public enum TimecodeSourceNames
    {
        // A bitfield of the timecode sources used.

        /// <summary>
        /// Serial timecode generator etc
        /// </summary>
        RS422 = 0x00000001,
        /// <summary>
        /// Each source is one bit, so several can be combined with bitwise OR.
        /// </summary>
        MTC = 0x00000002,
        /// <summary>
        /// Sync tone
        /// </summary>
        LTC = 0x00000004,
        /// <summary>
        /// Internal Stopped clock
        /// </summary>
        Internal = 0x00000008
    };
}
