using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a real function is shown and moved: its travel range, scaled range, mapping scale, travel
	/// multiplier and inversion, acceleration bounds (NaN when unset), endless rotation, travel
	/// direction and skew.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class RealPrepareEventArgs : PrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public double TravelMin { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public double TravelMax { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public double TravelMultiplier { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public bool TravelInverted { get; set; }

		[DataMember]
		[ProtoMember(5)]
		public ScaleType MappingScale { get; set; }

		[DataMember]
		[ProtoMember(6)]
		public double AccelerateBelow { get; set; }

		[DataMember]
		[ProtoMember(7)]
		public double AccelerateAbove { get; set; }

		[DataMember]
		[ProtoMember(8)]
		public double ScaledMin { get; set; }

		[DataMember]
		[ProtoMember(9)]
		public double ScaledMax { get; set; }

		[DataMember]
		[ProtoMember(10)]
		public bool InfiniteRotation { get; set; }

		[DataMember]
		[ProtoMember(11)]
		public bool TopDownVerticalTravel { get; set; }

		[DataMember]
		[ProtoMember(12)]
		public double Skew { get; set; }
	}
}
