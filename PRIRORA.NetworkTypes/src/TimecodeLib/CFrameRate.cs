namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// A timecode frame rate: whole frames per second, and whether it is drop-frame.
    /// </summary>
    public class CFrameRate
    {
        /// <summary>
        /// The rate used when the received rate bits cannot be read.
        /// </summary>
        public static CFrameRate DefaultFrameRate { get; } = new CFrameRate(30, false);

        public CFrameRate(int framesPerSecond, bool isDropFrame)
        {
            FramesPerSecond = framesPerSecond;
            IsDropFrame = isDropFrame;
        }

        public int FramesPerSecond { get; }

        public bool IsDropFrame { get; }

        public override string ToString() => FramesPerSecond + (IsDropFrame ? " DF" : string.Empty);
    }
}
