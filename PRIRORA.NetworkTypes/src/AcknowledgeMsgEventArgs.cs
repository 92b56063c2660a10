using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// An acknowledgement, which may carry no text.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class AcknowledgeMsgEventArgs : MsgEventArgs
	{
		public AcknowledgeMsgEventArgs()
		{
		}

		public AcknowledgeMsgEventArgs(string message, StatusMessageDuration duration = StatusMessageDuration.Standard)
			: base(message, duration)
		{
		}
	}
}
