using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A scroll by a number of steps; negative scrolls back.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ScrollValueEventArgs : ValueEventArgs
	{
		public ScrollValueEventArgs()
		{
		}

		public ScrollValueEventArgs(int scrollValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			ScrollValue = scrollValue;
		}

		[DataMember]
		[ProtoMember(1)]
		public int ScrollValue { get; private set; }

		public override string ToString() => base.ToString() + " ScrollValue:" + ScrollValue;
	}
}
