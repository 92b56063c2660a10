namespace PRIRORA.DawControl
{
    /// <summary>
    /// A key press or release sent to the DAW. The two actions are shared instances.
    /// </summary>
    public class SwitchDawControlValue : DawControlValue
    {
        /// <summary>
        /// Press is 0: the MCU note builder turns 0 into velocity 127.
        /// </summary>
        public enum SwitchAction
        {
            Press = 0,
            Release = 1,
        }

        public static readonly SwitchDawControlValue Press = new SwitchDawControlValue(SwitchAction.Press);
        public static readonly SwitchDawControlValue Release = new SwitchDawControlValue(SwitchAction.Release);

        private SwitchDawControlValue(SwitchAction value)
        {
            Value = value;
        }

        public SwitchAction Value { get; }
    }
}
