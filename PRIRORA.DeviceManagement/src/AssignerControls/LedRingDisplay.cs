using System;
using System.Collections.Generic;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Shows a real value as a ring of LEDs lit from the first: the value's place in the prepared
    /// travel lights that fraction of the ring, and the LED it ends in is lit at the step of the
    /// brightness table nearest its lit part (the first step is off, the last full). A DAW's ring
    /// pattern lights the LEDs it names in full.
    /// </summary>
    public class LedRingDisplay : IDisplayer
    {
        private readonly IReadOnlyList<ILed> m_leds;
        private readonly double[] m_brightnessPercentages;
        private double m_travelMin;
        private double m_travelMax = 1;
        private bool m_outputValid = true;

        public LedRingDisplay(IReadOnlyList<ILed> leds, double[] brightnessPercentages)
        {
            m_leds = leds;
            m_brightnessPercentages = brightnessPercentages;
        }

        public void RequestPrepare(PrepareEventArgs e)
        {
            if (e is RealPrepareEventArgs real && real.TravelMax > real.TravelMin)
            {
                m_travelMin = real.TravelMin;
                m_travelMax = real.TravelMax;
            }

            m_outputValid = e.OutputValid != OutputValidity.Invalid_Output_Disabled;
            if (!m_outputValid)
            {
                Light(0);
            }
        }

        public void RequestDisplayValue(ValueEventArgs e, bool? controlTouched = null, uint? msSinceControlInput = null)
        {
            if (m_outputValid && e is RealValueEventArgs real)
            {
                Light(Math.Max(0, Math.Min(1, (real.RealValue - m_travelMin) / (m_travelMax - m_travelMin))) * m_leds.Count);
            }
            else if (m_outputValid && e is DawLedRingValueEventArgs ring)
            {
                var states = ring.GetIndividualLedStates();
                for (var i = 0; i < m_leds.Count; i++)
                {
                    m_leds[i].MainBrightnessPercentage = 100;
                    m_leds[i].LedStatus = i < states.Count && states[i] ? LedStatus.On : LedStatus.Off;
                }
            }
        }

        private void Light(double numLit)
        {
            var steps = m_brightnessPercentages.Length - 1;
            for (var i = 0; i < m_leds.Count; i++)
            {
                var brightness = m_brightnessPercentages[(int)Math.Round(Math.Max(0, Math.Min(1, numLit - i)) * steps)];
                m_leds[i].MainBrightnessPercentage = brightness;
                m_leds[i].LedStatus = brightness > 0 ? LedStatus.On : LedStatus.Off;
            }
        }
    }
}
