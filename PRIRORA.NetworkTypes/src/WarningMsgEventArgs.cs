/*
 * Marks a message as a warning. It adds no members and passes text and duration to MsgEventArgs,
 * Standard when none is given.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A warning message.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class WarningMsgEventArgs : MsgEventArgs
	{
		public WarningMsgEventArgs()
		{
		}

		public WarningMsgEventArgs(string message, StatusMessageDuration duration = StatusMessageDuration.Standard)
			: base(message, duration)
		{
		}
	}
}
