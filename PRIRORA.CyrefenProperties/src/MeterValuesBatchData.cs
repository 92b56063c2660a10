using ProtoBuf;

namespace PRIRORA.CyrefenProperties
{
    /// <summary>
    /// A batch of meter values sent to a remote view.
    /// </summary>
    [ProtoContract]
    public class MeterValuesBatchData
    {
    }
}
