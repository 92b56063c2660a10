using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A tile's motor fader. Moved by hand, it sends its function the value at that point of the
    /// prepared travel (0 to 1 without real prepare data), and its touch as touch values; the
    /// function's real value moves the fader there.
    /// </summary>
    public class FaderAssignerControl : AssignerControl
    {
        private readonly FaderController m_fader;
        private RealPrepareEventArgs m_prepare;

        public FaderAssignerControl(string name, AssignerRegularity regularity, int regular, int index, FaderController fader)
            : base(name, regularity, regular, index)
        {
            m_fader = fader;
            fader.PositionChanged += fraction => Send(new RealValueEventArgs(TravelMin + fraction * (TravelMax - TravelMin)));
            fader.TouchChanged += touched => Send(touched ? TouchValueEventArgs.TouchOn : TouchValueEventArgs.TouchOff);
        }

        private double TravelMin => m_prepare?.TravelMin ?? 0;
        private double TravelMax => m_prepare?.TravelMax ?? 1;

        public override void Prepare(PrepareEventArgs e)
        {
            m_prepare = e as RealPrepareEventArgs;
        }

        public override void Display(ValueEventArgs e)
        {
            if (e is RealValueEventArgs real && TravelMax > TravelMin)
            {
                m_fader.SetPosition((real.RealValue - TravelMin) / (TravelMax - TravelMin));
            }
        }
    }
}
