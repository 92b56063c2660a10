/*
 * Carries the key of a licence to expire as event data, serializable through both DataContract and
 * protobuf, where the key is field 1.
 */
using System.Runtime.Serialization;
using ProtoBuf;
namespace PRIRORA.NetworkTypes.TestHarnessArgs {
    [DataContract]
    [ProtoContract]
    public class TestHarnessForceLicenceExpiryValueEventArgs : ValueEventArgs {
        [DataMember]
        [ProtoMember(1)]
        public string LicenceToExpire { get; private set; }

        public TestHarnessForceLicenceExpiryValueEventArgs(string key) {
            LicenceToExpire = key;
        }

        /// <summary>
        /// Leaves LicenceToExpire null until a serializer sets it.
        /// </summary>
        public TestHarnessForceLicenceExpiryValueEventArgs() { }
    }
}
