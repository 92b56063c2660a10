using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for a function that takes scroll steps.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ScrollPrepareEventArgs : PrepareEventArgs
	{
	}
}
