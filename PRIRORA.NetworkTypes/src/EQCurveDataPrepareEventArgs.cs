using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How an EQ curve is drawn: the dB range its points suit and the frequency range they span.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class EQCurveDataPrepareEventArgs : PrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public float SuggestedMinDb { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public float SuggestedMaxDb { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public float MinFrequency { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public float MaxFrequency { get; set; }
	}
}
