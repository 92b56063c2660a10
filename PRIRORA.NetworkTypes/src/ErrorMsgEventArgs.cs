/*
 * Error-level message. Both constructors only hand the message and duration on to MsgEventArgs.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// An error message.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class ErrorMsgEventArgs : MsgEventArgs
	{
		public ErrorMsgEventArgs()
		{
		}

		public ErrorMsgEventArgs(string message, StatusMessageDuration duration = StatusMessageDuration.Standard)
			: base(message, duration)
		{
		}
	}
}
