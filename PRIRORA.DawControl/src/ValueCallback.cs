/*
 * Callback signatures for a control value, optionally with port and port channel.
 */
namespace PRIRORA.DawControl
{
    public delegate void ValueCallback(DawControlValue value);

    public delegate void PortChanValueCallback(int port, int portChan, DawControlValue value);
}
