/*
 * Tracks a tablet connection from unset through password and authorisation to connected, faulted
 * or disconnected.
 */
namespace PRIRORA.NetworkTypes.TabletBridge
{
    public enum TabletConnectionStatus
    {
        UnSet = 0,
        JoinedAwaitingPassword,
        AwaitingAuthorisation,
        ConnectedOk,
        Faulted,
        Disconnected
    }
}
