/*
 * Contract for components that react to a tile switch's integer state.
 */
namespace PRIRORA.DeviceManagement.AssignerControls
{
    public interface IHandlesTileSwitchState
    {
        void HandleSwitchState(int state);
    }
}
