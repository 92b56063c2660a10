using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Tells a function that automation replay of its value is to start (a touched control was released).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class AutomationReplayValueEventArgs : ValueEventArgs
	{
		public AutomationReplayValueEventArgs()
		{
		}

		public AutomationReplayValueEventArgs(short surfaceId)
			: base(surfaceId)
		{
		}
	}
}
