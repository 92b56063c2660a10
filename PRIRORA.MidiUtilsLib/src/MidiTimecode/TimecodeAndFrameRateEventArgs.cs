namespace PRIRORA.MidiUtilsLib.MidiTimecode
{
    using System;

    using PRIRORA.NetworkTypes.TimecodeLib;

    /// <summary>
    /// Timecode and frame rate event arguments.
    /// </summary>
    public class TimecodeAndFrameRateEventArgs : EventArgs
    {
        /// <summary>
        /// This duplicates the rate carried with the timecode, so listeners can read it without
        /// unpacking the timecode.
        /// </summary>
        public CFrameRate FrameRate { get; }

        public Timecode Timecode { get; }

        /// <summary>
        /// True if the timecode position is absolute, i.e. MIDI machine control locate or SMPTE full frame; false for Link and MIDI timecode quarter frame messages, which are incremental and require aggregating data to determine full timecode position.
        /// </summary>
        public bool IsPositionalLocate { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimecodeAndFrameRateEventArgs"/> class.
        /// </summary>
        /// <param name="frameRate">The timecode frame rate.</param>
        /// <param name="timecode">The timecode.</param>
        /// <param name="isPositionalLocate">True if the timecode position is absolute.</param>
        public TimecodeAndFrameRateEventArgs(CFrameRate frameRate, Timecode timecode, bool isPositionalLocate)
        {
            FrameRate = frameRate;
            Timecode = timecode;
            IsPositionalLocate = isPositionalLocate;
        }
    }
}
