using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A relative move, as an encoder sends it: DeltaValue units out of FullTurnDelta units for a
	/// whole turn, at Speed (units the move would have made unaccelerated; |DeltaValue| for a plain
	/// step).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DeltaValueEventArgs : ValueEventArgs
	{
		public DeltaValueEventArgs()
		{
		}

		public DeltaValueEventArgs(int deltaValue, int fullTurnDelta, int speed, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			DeltaValue = deltaValue;
			FullTurnDelta = fullTurnDelta;
			Speed = speed;
		}

		[DataMember]
		[ProtoMember(1)]
		public int DeltaValue { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public int FullTurnDelta { get; private set; }

		[DataMember]
		[ProtoMember(3)]
		public int Speed { get; private set; }

		public override string ToString() => $"{base.ToString()} DeltaValue:{DeltaValue}/{FullTurnDelta} Speed:{Speed}";
	}
}
