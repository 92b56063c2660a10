/*
 * Carries the list of tiles, each printed through its own ToString.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The control tiles present, in order.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class TileListValueEventArgs : ValueEventArgs
	{
		public TileListValueEventArgs()
		{
		}

		public TileListValueEventArgs(IEnumerable<TileValueEventArgs> tiles, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// Copies the sequence, so later changes to the caller's collection don't reach
			// TileList. A null sequence throws.
			TileList = new List<TileValueEventArgs>(tiles);
		}

		[DataMember]
		[ProtoMember(1)]
		public List<TileValueEventArgs> TileList { get; private set; } = new List<TileValueEventArgs>();

		public override string ToString() => base.ToString() + " TileList:[" + string.Join(", ", TileList) + "]";
	}
}
