using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A tile switch (or touch sense): a state other than 0 goes to the function as a press, 0
    /// as a release. What the function shows goes to the switch's LED through its own control.
    /// </summary>
    public class SwitchAssignerControl : TileInputAssignerControl
    {
        public SwitchAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput tileInput)
            : base(name, regularity, regular, index, tileInput)
        {
        }

        public override void HandleEvent(int i)
        {
            Send(i != 0 ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release);
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void Display(ValueEventArgs e)
        {
        }
    }
}
