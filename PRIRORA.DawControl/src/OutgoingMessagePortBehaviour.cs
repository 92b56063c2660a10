/*
 * Choices for which port or ports an outgoing message goes to.
 */
namespace PRIRORA.DawControl
{
    public enum OutgoingMessagePortBehaviour
    {
        StraightThrough,
        SendOnFirstPort,
        SendOnAllPorts
    }
}
