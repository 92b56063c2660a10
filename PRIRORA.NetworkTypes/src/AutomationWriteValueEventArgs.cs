using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Tells a function that automation writing of its value is to start (its control was touched).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class AutomationWriteValueEventArgs : ValueEventArgs
	{
		public AutomationWriteValueEventArgs()
		{
		}

		public AutomationWriteValueEventArgs(short surfaceId)
			: base(surfaceId)
		{
		}
	}
}
