using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.IO.OutputHandlers
{
    /// <summary>
    /// The control that shows its function's LED values on one tile LED: status and colours from
    /// LedValueEventArgs; a value without a main colour lights in the function's base colour (white
    /// where the base colour is none of the LED colours). While the tile is locked the LED is dark;
    /// the last value shows again when it is unlocked.
    /// </summary>
    public class LedAssignerOutputHandler : AssignerControl
    {
        private readonly TileLed m_led;
        private LedValueEventArgs m_lastValue = LedValueEventArgs.Off;
        private LedColourType m_baseColour = LedColourType.White;
        private bool m_inLockMode;

        public LedAssignerOutputHandler(string name, AssignerRegularity regularity, int regular, int index, TileLed led)
            : base(name, regularity, regular, index)
        {
            m_led = led;
            led.SetAssignerOutputHandler(this);
        }

        public bool InTestMode { get; set; }

        public bool InLockMode
        {
            get => m_inLockMode;
            set
            {
                m_inLockMode = value;
                Show(m_lastValue);
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_led.BaseColour = e.BaseColour;
            m_baseColour = e.BaseColour > LedColourType.Off && e.BaseColour <= LedColourType.Orange ? e.BaseColour : LedColourType.White;
            if (e.OutputValid == OutputValidity.Invalid_Output_Disabled)
            {
                Show(LedValueEventArgs.Off);
            }
        }

        public override void Display(ValueEventArgs e)
        {
            if (e is LedValueEventArgs led)
            {
                m_lastValue = led;
                Show(led);
            }
        }

        private void Show(LedValueEventArgs led)
        {
            m_led.MainColour = led.MainColour != default ? led.MainColour : m_baseColour;
            if (led.AltColour != default)
            {
                m_led.AltColour = led.AltColour;
            }
            m_led.LedStatus = m_inLockMode ? LedStatus.Off : led.LedStatus;
        }
    }
}
