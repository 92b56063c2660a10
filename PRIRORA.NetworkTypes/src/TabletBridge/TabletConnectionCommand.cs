namespace PRIRORA.NetworkTypes.TabletBridge
{
    /// <summary>
    /// The brows client can issue requests of the following types to request the browse server to take
    /// an action on their behalf.
    /// </summary>
    public enum TabletConnectionCommand
    {
        /// <summary>
        /// Zero means no command, so an unset field never acts as a request.
        /// </summary>
        None=0,
        Disconnect = 1,
        Accept = 2
    }
}
