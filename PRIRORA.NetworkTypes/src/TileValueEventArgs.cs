using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// One connected control tile: its own id (one per tile, kept when it reconnects), its type
	/// and its serial.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class TileValueEventArgs : ValueEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public int TileId { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public TileType TileType { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public string Serial { get; set; }

		public override string ToString() => $"{base.ToString()} TileId:0x{TileId:x4} TileType:{TileType} Serial:{Serial}";
	}
}
