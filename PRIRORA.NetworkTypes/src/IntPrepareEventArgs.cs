using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a whole-number function is moved: its travel range.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class IntPrepareEventArgs : PrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public int TravelMin { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public int TravelMax { get; set; }
	}
}
