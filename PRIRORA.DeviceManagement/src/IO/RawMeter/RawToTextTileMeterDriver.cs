/*
 * Turns meter levels in decibels into short text and hands it, together with the overload flags,
 * to a callback along with this meter's index. The level and the peak go through the same
 * formatting rules. Turning the meter off sends empty strings with both flags false.
 */
using System;
using System.Globalization;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.IO.RawMeter
{
    public class RawToTextTileMeterDriver : TileMeterDriver
    {
        private readonly int m_index;
        private readonly double m_minDecibelLevel;
        private readonly RawToTextTileMeterDriver.MeterDisplayCallback m_callback;

        public RawToTextTileMeterDriver(MeterDisplayCallback callback, int index, double minDecibelLevel)
        {
            PriroraAssert.Assert(callback != null, "No data updated callback provided");
            m_index = index;
            m_callback = callback;
            m_minDecibelLevel = minDecibelLevel;
        }
        
        /// <summary>
        /// Checks run in order. A value at or below the minimum gives "-inf". A value at or below
        /// -100 gives a whole number, so -123.4 shows "-123". Anything that rounds to 0.0 shows
        /// "0.0", so -0.04 does not appear as "-0.0". Everything else gets one decimal, so -12.34
        /// shows "-12.3". The invariant culture keeps the decimal point a period.
        /// </summary>
        private string GetMeterTextForDecibelLevel(double value)
        {
            // Convert levels below the threshold to "negative infinity"
            if (value <= m_minDecibelLevel)
            {
                return "-inf";
            }

            // Suppress the decimal place for values at or below -100dB
            if (value <= -100.0f)
            {
                return value.ToString("N0", CultureInfo.InvariantCulture);
            }

            // Round values and turn negative zero into zero
            if (Math.Round(value, 1, MidpointRounding.AwayFromZero).Equals(0.0f))
            {
                return "0.0";
            }

            return value.ToString("F1", CultureInfo.InvariantCulture);
        }

        public override void DisplayTestModeFraction(double fractionLit)
        {
        }

        public override void SendLevel(double level)
        {
            // With a peak of 0, the peak text is "0.0", or "-inf" when the minimum level is 0 or
            // higher.
            SendLevel(level, 0.0f, false);
        }

        protected override bool SendLevel(double level, double peakLevel, bool overloadCurrent, bool overloadInfiniteHold)
        {
            var levelText = GetMeterTextForDecibelLevel(level);
            var peakText = GetMeterTextForDecibelLevel(peakLevel);
            m_callback?.Invoke(m_index, levelText, peakText, overloadCurrent, overloadInfiniteHold);
            return true;
        }
        
        public override void TurnOff()
        {
            m_callback?.Invoke(m_index, string.Empty, string.Empty, false, false);
        }

        public delegate void MeterDisplayCallback(int index, string signalTileValue, string peakTileValue, bool overload, bool overloadInfiniteHold);
    }
}
