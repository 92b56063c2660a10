using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A message for developers, traced only in development mode.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DebugMsgEventArgs : MsgEventArgs
	{
		public DebugMsgEventArgs()
		{
		}

		public DebugMsgEventArgs(string message, StatusMessageDuration duration = StatusMessageDuration.Standard)
			: base(message, duration)
		{
		}
	}
}
