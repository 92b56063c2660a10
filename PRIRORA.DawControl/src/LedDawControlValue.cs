namespace PRIRORA.DawControl
{
    /// <summary>
    /// A lamp state sent by the DAW. The three states are shared instances.
    /// </summary>
    public class LedDawControlValue : DawControlValue
    {
        /// <summary>
        /// The Led-prefixed names are synonyms of the plain ones, one value per state.
        /// </summary>
        public enum LedState
        {
            Off,
            On,
            Flash,
            LedOff = Off,
            LedOn = On,
            LedFlash = Flash,
        }

        public static readonly LedDawControlValue LedOff = new LedDawControlValue(LedState.Off);
        public static readonly LedDawControlValue LedOn = new LedDawControlValue(LedState.On);
        public static readonly LedDawControlValue LedFlash = new LedDawControlValue(LedState.Flash);

        private LedDawControlValue(LedState value)
        {
            Value = value;
        }

        public LedState Value { get; }
    }
}
