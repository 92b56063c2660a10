using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A user message passed on as a value, from a control to a function.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class MsgValueEventArgs : ValueEventArgs
	{
		public MsgValueEventArgs()
		{
		}

		public MsgValueEventArgs(MsgEventArgs message)
		{
			Message = message;
		}

		[DataMember]
		[ProtoMember(1)]
		public MsgEventArgs Message { get; private set; }

		public override string ToString() => base.ToString() + " Message:" + Message;
	}
}
