namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Shows a meter level (in dB) on a tile. A driver takes the plain level and may take a peak
    /// level with overloads too: the protected overloads return false where a driver doesn't.
    /// </summary>
    public abstract class TileMeterDriver
    {
        public abstract void DisplayTestModeFraction(double fractionLit);

        public abstract void SendLevel(double level);

        public abstract void TurnOff();

        protected virtual bool SendLevel(double level, double peakLevel, bool overload)
        {
            return false;
        }

        protected virtual bool SendLevel(double level, double peakLevel, bool overloadCurrent, bool overloadInfiniteHold)
        {
            return false;
        }

        /// <summary>
        /// Sends in the fullest form the driver takes: the two overloads apart, the combined
        /// overload, or the level alone.
        /// </summary>
        public void SendLevel(double level, double peakLevel, bool overload, bool overloadInfiniteHold, bool overloadCurrent)
        {
            if (!SendLevel(level, peakLevel, overloadCurrent, overloadInfiniteHold) && !SendLevel(level, peakLevel, overload))
            {
                SendLevel(level);
            }
        }
    }
}
