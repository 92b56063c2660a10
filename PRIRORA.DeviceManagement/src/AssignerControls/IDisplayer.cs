/*
 * Contract for displays that take prepare data and value updates, with optional touch and
 * input-timing hints.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public interface IDisplayer
    {
        void RequestPrepare(PrepareEventArgs e);
        void RequestDisplayValue(ValueEventArgs e, bool? controlTouched = null, uint? msSinceControlInput = null);
    }
}
