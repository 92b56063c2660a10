using System;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A tile encoder's turns. For a function with a real value it moves that value over the
    /// prepared travel (a full travel in StepsPerTravel steps, times the travel multiplier, a tenth
    /// as much in fine mode); for a scroll function it sends the steps as a scroll; otherwise it
    /// sends them as deltas.
    /// </summary>
    public class EncoderAssignerControl : TileInputAssignerControl, ISupportsFineAdjust
    {
        public const int StepsPerTravel = 24;
        private const double FineFactor = 0.1;

        private PrepareEventArgs m_prepare;
        private double m_value;
        private bool m_fineMode;

        public EncoderAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput tileInput)
            : base(name, regularity, regular, index, tileInput)
        {
        }

        public override void HandleEvent(int i)
        {
            switch (m_prepare)
            {
                case RealPrepareEventArgs real:
                    var multiplier = real.TravelMultiplier > 0 ? real.TravelMultiplier : 1;
                    var step = (real.TravelMax - real.TravelMin) / StepsPerTravel * multiplier * (m_fineMode ? FineFactor : 1);
                    m_value = Math.Max(real.TravelMin, Math.Min(real.TravelMax, m_value + i * step));
                    Send(new RealValueEventArgs(m_value));
                    break;
                case ScrollPrepareEventArgs _:
                    Send(new ScrollValueEventArgs(i));
                    break;
                default:
                    Send(new DeltaValueEventArgs(i, StepsPerTravel, 1));
                    break;
            }
        }

        public void SetFineMode(bool fineMode)
        {
            m_fineMode = fineMode;
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_prepare = e;
        }

        public override void Display(ValueEventArgs e)
        {
            if (e is RealValueEventArgs real)
            {
                m_value = real.RealValue;
            }
        }
    }
}
