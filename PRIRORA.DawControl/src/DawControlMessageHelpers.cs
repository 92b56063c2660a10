namespace PRIRORA.DawControl
{
    public static class DawControlMessageHelpers
    {
        /// <summary>
        /// The keypad key for a digit 0 to 9.
        /// </summary>
        public static DawControlMessage GetKeypadNumDawControlMessage(int digit)
        {
            return DawControlMessage.Kp0 + digit;
        }
    }
}
