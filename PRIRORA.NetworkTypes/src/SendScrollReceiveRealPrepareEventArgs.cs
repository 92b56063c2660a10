using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for a function that takes scroll input and shows a real value.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class SendScrollReceiveRealPrepareEventArgs : RealPrepareEventArgs
	{
	}
}
