/*
 * Contract for components that must react when a tile disconnects.
 */
namespace PRIRORA.DeviceManagement.IO
{
    public interface IHandlesTileDisconnect
    {
        void HandleTileDisconnect();
    }
}
