/*
 * Turns the LED value its function sends into a brightness fraction for other LEDs and raises
 * BrightnessFractionChanged only when that fraction changes. Prepare does nothing and values that
 * are not LED values are ignored, so the fraction follows LED values alone. It starts at full
 * brightness until the first LED value arrives.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Dims LEDs by its function's LED value: lit is full brightness, Dim or DimOn the dimmed
    /// fraction, off is dark.
    /// </summary>
    public class LedDrivenLedDimmer : AssignerControl, ILedDimmer
    {
        private readonly double m_dimmedFraction;

        public LedDrivenLedDimmer(string name, AssignerRegularity regularity, int regular, int index, double dimmedFraction)
            : base(name, regularity, regular, index)
        {
            m_dimmedFraction = dimmedFraction;
        }

        public event EventHandler BrightnessFractionChanged;

        public double BrightnessFraction { get; private set; } = 1.0;

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void Display(ValueEventArgs e)
        {
            if (e is LedValueEventArgs led)
            {
                // Any status other than Off, Dim or DimOn counts as lit and gives 1.0. With a
                // dimmed fraction of 0.3, both Dim and DimOn give 0.3.
                var fraction = led.LedStatus == LedStatus.Off ? 0 : led.LedStatus == LedStatus.Dim || led.LedStatus == LedStatus.DimOn ? m_dimmedFraction : 1.0;
                // A repeated value gives the same fraction and raises no event, so listeners only
                // hear of real changes.
                if (fraction != BrightnessFraction)
                {
                    BrightnessFraction = fraction;
                    BrightnessFractionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
