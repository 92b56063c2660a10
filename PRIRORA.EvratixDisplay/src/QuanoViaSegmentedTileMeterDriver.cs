using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Graph;

namespace PRIRORA.EvratixDisplay
{
    /// <summary>
    /// Takes level (in dB) ranges and converts a segmented tile meter into its numerical value. The CYREFEN class constructing this driver listens for callbacks from the
    /// driver and formats the values appropriately for Evratix hardware.
    /// </summary>
    internal class QuanoViaSegmentedTileMeterDriver : SegmentedMeterDriver
    {
        /// <summary>
        /// Callback that will be provided the meter value (in segments). Reverse direction meters are handled in constructor.
        /// </summary>
        public delegate void MeterDisplayCallback(int stripIndex, int leg, byte signalSegmentValue, byte peakSegmentValue);

        private readonly MeterDisplayCallback m_meterDisplayCallback;

        private readonly bool m_signalTopBitShowsOverload;

        private readonly bool m_peakTopBitShowsOverload;

        private readonly byte? m_disabledMeterSignalValue;

        /// <summary>
        /// The peak value sent while the meter is off.
        /// </summary>
        private readonly byte m_peakMeterOffSegmentValue;

        private readonly int m_leg;

        private readonly int m_stripIndex;

        public QuanoViaSegmentedTileMeterDriver(double[] segmentLevels, MeterDisplayCallback meterDisplayCallback, int stripIndex, int leg = 0, bool gainReductionMeter = false,
            bool signalTopBitShowsOverload = false, bool peakTopBitShowsOverload = false, byte? disabledMeterSignalValue = null, byte peakMeterOffSegmentValue = 0) :
            base(segmentLevels, gainReductionMeter)
        {
            m_stripIndex = stripIndex;
            m_leg = leg;
            m_signalTopBitShowsOverload = signalTopBitShowsOverload;
            m_peakTopBitShowsOverload = peakTopBitShowsOverload;
            m_disabledMeterSignalValue = disabledMeterSignalValue;
            m_peakMeterOffSegmentValue = peakMeterOffSegmentValue;
            m_meterDisplayCallback = meterDisplayCallback;
        }

        public override void TurnOff()
        {
            // A null disabled value sends 0 as the signal value.
            m_meterDisplayCallback(m_stripIndex, m_leg, m_disabledMeterSignalValue.GetValueOrDefault(), m_peakMeterOffSegmentValue);
        }

        public override void SendLevel(double level)
        {
            SendValuesToMeter(level, null, null);
        }

        protected override bool SendLevel(double level, double peakLevel, bool overload)
        {
            SendValuesToMeter(level, peakLevel, overload);
            return true;
        }

        public override void DisplayTestModeFraction(double fractionLit)
        {
        }

        private void SendValuesToMeter(double level, double? peakLevel, bool? overload)
        {
            var segmentNum = (byte)LevelToSegmentNum(level);

            // The peak stays null when no peak level is given, and it is sent as 0 below.
            var peakSegmentNum = peakLevel.HasValue ? (byte?)LevelToSegmentNum(peakLevel.Value) : null;

            if (ReversedDisplay)
            {
                // Reversal counts segments from the other end, for example with 10 segments, 3 lit
                // becomes 7.
                segmentNum = (byte)(NumSegments - segmentNum);

                if (peakSegmentNum != null)
                {
                    peakSegmentNum = (byte)(NumSegments - peakSegmentNum);
                }
            }

            // top bit set indicates overload
            var peakSegmentNumValue = peakSegmentNum.GetValueOrDefault();
            if ((overload == true))
            {
                if (m_signalTopBitShowsOverload)
                {
                    // Bit 0x80 flags overload, so segment counts must stay below 128 to avoid
                    // clashing with it. The flag is set only when overload is explicitly true.
                    segmentNum |= 0x80;
                }

                if (m_peakTopBitShowsOverload)
                {
                    peakSegmentNumValue |= 0x80;
                }
            }

            m_meterDisplayCallback(m_stripIndex, m_leg, segmentNum, peakSegmentNumValue);
        }
    }
}
