/*
 * Tracks whether one fader's backstop touch switch is touched and passes backstop settings for
 * that fader on to its tile. A touch event first stores the new state and then notifies the
 * optional assigner control, so the control reads FaderTouched already updated. Enable and
 * notch-position commands go to the tile along with this controller's fader index.
 */
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement.IO.Faders
{
    /* This class handles input from its related fader's backstop touch switch 
     * and allows this input to be controlled via Cmd Protocol Assigner*/
    public class FaderBackstopSwitchController : TileInput
    {
        private readonly IControlsFaderBackstopPfl m_tile;
        private readonly int m_faderIndex;
        private FaderBackstopAssignerControl m_faderBackstopAssignerControl;

        public bool FaderTouched { get; private set; }

        public FaderBackstopSwitchController(IControlsFaderBackstopPfl tile, int faderIndex)
        {
            m_tile = tile;
            m_faderIndex = faderIndex;
        }

        public void SetFaderBackstopAssignerControl(FaderBackstopAssignerControl control)
        {
            m_faderBackstopAssignerControl = control;
        }

        public void HandleFaderTouchEvent(bool faderTouched)
        {
            FaderTouched = faderTouched;
            // Until SetFaderBackstopAssignerControl has been called, the touch state is still
            // recorded, but nothing is notified.
            m_faderBackstopAssignerControl?.HandleFaderTouchStateChanged();
        }

        public void SetFaderBackstopSwitchEnable(bool enable)
        {
            m_tile.SetFaderBackstopPflEnable(m_faderIndex, enable);
        }

        public void SetFaderBackstopSwitchNotchPosition(int position)
        {
            m_tile.SetFaderBackstopPflNotchPosition(m_faderIndex, position);
        }
    }
}
