using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A real function whose value comes back some time after it is sent (a DAW fader): how long
	/// a control should expect to wait before the value follows its move.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DelayedValueRealPrepareEventArgs : RealPrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public int LikelyValueDelayMs { get; set; }
	}
}
