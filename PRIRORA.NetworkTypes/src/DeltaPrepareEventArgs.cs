using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for a function that takes relative (delta) moves.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DeltaPrepareEventArgs : PrepareEventArgs
	{
	}
}
