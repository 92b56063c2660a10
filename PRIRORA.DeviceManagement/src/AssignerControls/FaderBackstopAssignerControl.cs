using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A fader's backstop switch: a touch of the backstop goes to the function as a press, its
    /// end as a release; the function's bool value switches the backstop PFL on or off and an int
    /// value sets its notch position.
    /// </summary>
    public class FaderBackstopAssignerControl : AssignerControl
    {
        private readonly FaderBackstopSwitchController m_controller;

        public FaderBackstopAssignerControl(string name, AssignerRegularity regularity, int regular, int index, FaderBackstopSwitchController controller)
            : base(name, regularity, regular, index)
        {
            m_controller = controller;
            controller.SetFaderBackstopAssignerControl(this);
        }

        public void HandleFaderTouchStateChanged()
        {
            Send(m_controller.FaderTouched ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release);
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void Display(ValueEventArgs e)
        {
            switch (e)
            {
                case BoolValueEventArgs enable:
                    m_controller.SetFaderBackstopSwitchEnable(enable.BoolValue);
                    break;
                case IntValueEventArgs position:
                    m_controller.SetFaderBackstopSwitchNotchPosition(position.IntValue);
                    break;
            }
        }
    }
}
