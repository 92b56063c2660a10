using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using ProtoBuf;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// A tile of the Evratix family with its regular (its number among the tiles).
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EvratixTileValueEventArgs : TileValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public int TileRegular { get; set; }

        public override string ToString() => $"{base.ToString()} TileRegular:{TileRegular}";
    }
}
