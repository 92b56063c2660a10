using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// An error message for developers, traced only in development mode.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DebugErrorMsgEventArgs : MsgEventArgs
	{
		public DebugErrorMsgEventArgs()
		{
		}

		public DebugErrorMsgEventArgs(string message, StatusMessageDuration duration = StatusMessageDuration.Standard)
			: base(message, duration)
		{
		}
	}
}
