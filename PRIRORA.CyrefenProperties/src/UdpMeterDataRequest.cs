using ProtoBuf;

namespace PRIRORA.CyrefenProperties
{
    /// <summary>
    /// A remote view's request for meter data over UDP.
    /// </summary>
    [ProtoContract]
    public class UdpMeterDataRequest
    {
    }
}
