/*
 * Information-level message. Both constructors only hand the message and duration on to
 * MsgEventArgs.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// An information message.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class InfoMsgEventArgs : MsgEventArgs
	{
		public InfoMsgEventArgs()
		{
		}

		public InfoMsgEventArgs(string message, StatusMessageDuration duration = StatusMessageDuration.Standard)
			: base(message, duration)
		{
		}
	}
}
