using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The pattern a DAW sets on a V-Pot's LED ring: the ring position in the low four bits and
	/// the display mode above them; 0 is all off. Off is a shared instance.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DawLedRingValueEventArgs : ValueEventArgs
	{
		public static DawLedRingValueEventArgs Off { get; } = new DawLedRingValueEventArgs(0, true);

		private readonly bool m_shared;

		public DawLedRingValueEventArgs()
		{
		}

		public DawLedRingValueEventArgs(int ledRingValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			LedRingValue = ledRingValue;
		}

		private DawLedRingValueEventArgs(int ledRingValue, bool shared)
		{
			LedRingValue = ledRingValue;
			m_shared = shared;
		}

		[DataMember]
		[ProtoMember(1)]
		public int LedRingValue { get; private set; }

		public override bool CanBeConsideredImmutable => m_shared;

		public override string ToString() => base.ToString() + " LedRingValue:" + LedRingValue;
	}
}
