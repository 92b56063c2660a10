/*
 * Abstract assigner control that, when given a tile input, registers itself as that input's
 * handler so tile events reach HandleEvent.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    // Base class for AssignerControl that accepts TileInput
    public abstract class TileInputAssignerControl : AssignerControl, IHandlesTileInput
    {
        protected readonly TileInput m_tileInput;

        protected TileInputAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput tileInput)
            : base(name, regularity, regular, index)
        {
            m_tileInput = tileInput;

            // A null tile input is allowed; the control is then built without registering as a
            // handler.
            if (m_tileInput == null)
            {
                return;
            }

            m_tileInput.SetTileInputHandler(this);
        }

        /// <summary>
        /// Empty here, so a derived class that does not override it ignores tile input.
        /// </summary>
        public virtual void HandleEvent(int i)
        {
        }
    }
}
