/*
 * Callback contract receiving integer input events from an IReportsTileInput source.
 */
namespace PRIRORA.DeviceManagement.IO
{
    public interface IHandlesTileInput
    {
        void HandleEvent(int i);
    }
}
