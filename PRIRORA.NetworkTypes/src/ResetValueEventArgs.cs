using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A request to set the function back to its default value.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ResetValueEventArgs : ValueEventArgs
	{
		public ResetValueEventArgs()
		{
		}

		public ResetValueEventArgs(short surfaceId)
			: base(surfaceId)
		{
		}
	}
}
