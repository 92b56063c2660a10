/*
 * Input source that accepts the IHandlesTileInput it forwards events to.
 */
namespace PRIRORA.DeviceManagement.IO
{
    public interface IReportsTileInput
    {
        void SetTileInputHandler(IHandlesTileInput handler);
    }
}
