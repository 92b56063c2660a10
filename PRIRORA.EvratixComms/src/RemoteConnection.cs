using System.IO;
using System.Text;
using System.Threading;
using PRIRORA.CyrefenProperties;

namespace PRIRORA.EvratixComms
{
    /// <summary>
    /// The link to one remote client, made with the stream to that client. Each message is
    /// written to the stream as the event type (Int32), the property id (Int64), the length of
    /// the value (Int32) and the value: the property serialised with protobuf-net, as its message
    /// in the 360 schema (ProtoBufManager GenerateProtoFile 360) describes. Little-endian.
    /// </summary>
    public class RemoteConnection
    {
        private static int s_lastInstanceIdentifier;

        private readonly Stream m_stream;
        private readonly object m_sendLock = new object();

        public RemoteConnection(Stream stream)
        {
            m_stream = stream;
            InstanceIdentifier = Interlocked.Increment(ref s_lastInstanceIdentifier);
        }

        /// <summary>
        /// This connection's own number among the connections made.
        /// </summary>
        public int InstanceIdentifier { get; }

        public void SendNewMessage(EMessageEventType eventType, long id, BaseCyrefenProperty cyrefenProperty)
        {
            var value = cyrefenProperty.SerializeThis();
            lock (m_sendLock)
            {
                using (var writer = new BinaryWriter(m_stream, Encoding.UTF8, true))
                {
                    writer.Write((int)eventType);
                    writer.Write(id);
                    writer.Write(value.Length);
                    writer.Write(value);
                }
                m_stream.Flush();
            }
        }
    }
}
