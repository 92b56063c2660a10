namespace PRIRORA.DawControl
{
    /// <summary>
    /// Chooses how a message arriving on one port of a multi-port instance is handed to the
    /// handlers.
    /// </summary>
    public enum IncomingMessagePortBehaviour
    {
        /// <summary>
        /// Message to port N is only processed as arriving for port N.
        /// </summary>
        StraightThrough,

        /// <summary>
        /// Message to the first port updates all ports.
        /// </summary>
        FirstPortUpdatesAll
    }
}
