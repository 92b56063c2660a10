using System;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// A position in hours, minutes, seconds and frames at a frame rate. Stepping wraps at the
    /// rate's frame count, at 60 seconds and minutes and at 24 hours; drop-frame rates skip frames
    /// 0 and 1 at the start of each minute that is not a multiple of ten.
    /// </summary>
    public class Timecode : ICloneable
    {
        public Timecode(CFrameRate frameRate, int hours, int minutes, int seconds, int frames)
        {
            FrameRate = frameRate;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Frames = frames;
        }

        public CFrameRate FrameRate { get; }

        public int Hours { get; private set; }

        public int Minutes { get; private set; }

        public int Seconds { get; private set; }

        public int Frames { get; private set; }

        public object Clone() => MemberwiseClone();

        public void ForwardOneFrame()
        {
            if (++Frames >= FrameRate.FramesPerSecond)
            {
                Frames = 0;
                if (++Seconds >= 60)
                {
                    Seconds = 0;
                    if (++Minutes >= 60)
                    {
                        Minutes = 0;
                        Hours = (Hours + 1) % 24;
                    }
                }
            }

            if (IsDroppedFrame(Frames))
            {
                Frames = 2;
            }
        }

        public void BackOneFrame()
        {
            if (Frames > 0 && !IsDroppedFrame(Frames - 1))
            {
                --Frames;
                return;
            }

            Frames = FrameRate.FramesPerSecond - 1;
            if (--Seconds < 0)
            {
                Seconds = 59;
                if (--Minutes < 0)
                {
                    Minutes = 59;
                    Hours = (Hours + 23) % 24;
                }
            }
        }

        public override string ToString()
        {
            return $"{Hours:D2}:{Minutes:D2}:{Seconds:D2}{(FrameRate.IsDropFrame ? ';' : ':')}{Frames:D2}";
        }

        private bool IsDroppedFrame(int frame)
        {
            return FrameRate.IsDropFrame && frame < 2 && Seconds == 0 && Minutes % 10 != 0;
        }
    }
}
