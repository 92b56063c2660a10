/*
 * Base for the message kinds. protobuf-net's ProtoInclude tags 100 to 105 pick the subclass when a
 * message is read back, so each tag must stay tied to its type.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A user message; its subclass says what kind.
	/// </summary>
	[DataContract]
	[ProtoContract]
	[ProtoInclude(100, typeof(InfoMsgEventArgs))]
	[ProtoInclude(101, typeof(WarningMsgEventArgs))]
	[ProtoInclude(102, typeof(ErrorMsgEventArgs))]
	[ProtoInclude(103, typeof(DebugMsgEventArgs))]
	[ProtoInclude(104, typeof(DebugErrorMsgEventArgs))]
	[ProtoInclude(105, typeof(AcknowledgeMsgEventArgs))]
	public class MsgEventArgs : MsgAssignerArgs
	{
		public MsgEventArgs()
		{
		}

		/// <summary>
		/// Duration defaults to Standard, so a caller that gives only the text gets the standard
		/// display time.
		/// </summary>
		public MsgEventArgs(string message, StatusMessageDuration duration = StatusMessageDuration.Standard)
			: base(message, duration)
		{
		}
	}
}
