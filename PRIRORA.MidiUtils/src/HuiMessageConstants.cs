using PRIRORA.DawControl;

namespace PRIRORA.MidiUtils
{
    /// <summary>
    /// The DAW control messages a HUI meter message turns into: the signal level, the peak and the
    /// overload state of each side of a strip's meter.
    /// </summary>
    public static class HuiMessageConstants
    {
        public const DawControlMessage c_HHackingImpl_LevelLeft = DawControlMessage.MetersLeft;
        public const DawControlMessage c_HHackingImpl_LevelRight = DawControlMessage.MetersRight;
        public const DawControlMessage c_HHackingImpl_SigPeakLeft = DawControlMessage.MeterPeakHoldLeft;
        public const DawControlMessage c_HHackingImpl_SigPeakRight = DawControlMessage.MeterPeakHoldRight;
        public const DawControlMessage c_StateUpdate_OverloadLeft = DawControlMessage.MeterOverloadLeft;
        public const DawControlMessage c_StateUpdate_OverloadRight = DawControlMessage.MeterOverloadRight;
    }
}
