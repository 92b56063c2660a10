using System;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// A tile's motor fader. Moved by hand, it sends its function the value at that point of its
    /// travel, through the law the function's prepare data calls for (the fader gain law for gain
    /// faders; a DAW fader's dB, from off to +12, through the HUI fader table), and its touch as
    /// touch values; the function's real value moves the fader there. Without real prepare data
    /// the travel runs from 0 to 1.
    /// </summary>
    public class FaderAssignerControl : AssignerControl
    {
        private const double DawFaderTop = 0x3FE;
        private static readonly DawFaderGainLaw s_dawFaderLaw = new DawFaderGainLaw(DawType.ProTools);
        private readonly FaderController m_fader;
        private ILaw m_law;
        private bool m_isDawFader;

        public FaderAssignerControl(string name, AssignerRegularity regularity, int regular, int index, FaderController fader)
            : base(name, regularity, regular, index)
        {
            m_fader = fader;
            fader.PositionChanged += fraction => Send(new RealValueEventArgs(m_isDawFader ? s_dawFaderLaw.DawFaderPosToDb((int)Math.Round(fraction * DawFaderTop))
                : m_law?.ControlToFunction(fraction) ?? fraction));
            fader.TouchChanged += touched => Send(touched ? TouchValueEventArgs.TouchOn : TouchValueEventArgs.TouchOff);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_law = LawBuilder.MakeMeALaw(e, 1, 0, 0);
            m_isDawFader = e.DisplayAs == DisplayAs.SsmLogFaderArcoids;
        }

        public override void Display(ValueEventArgs e)
        {
            if (e is RealValueEventArgs real)
            {
                m_fader.SetPosition(m_isDawFader ? s_dawFaderLaw.DbToDawFaderPos(real.RealValue) / DawFaderTop : m_law?.FunctionToControl(real.RealValue) ?? real.RealValue);
            }
        }
    }
}
