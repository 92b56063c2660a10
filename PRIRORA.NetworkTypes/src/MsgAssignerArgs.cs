/*
 * Carries a message for the user and how long a status display keeps it, both as contract fields,
 * plus the time the instance was built, which is not part of the contract.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A message for the user, shown for a while on a status display.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class MsgAssignerArgs : AssignerArgs
	{
		public enum StatusMessageDuration
		{
			Standard = 0,
			Short = 1,
			Long = 2,
			Persistent = 3,
		}

		public MsgAssignerArgs()
		{
		}

		public MsgAssignerArgs(string message, StatusMessageDuration duration)
		{
			Message = message;
			Duration = duration;
		}

		[DataMember]
		[ProtoMember(1)]
		public string Message { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public StatusMessageDuration Duration { get; set; }

		/// <summary>
		/// Read from the local clock once, when the instance is built. It has no DataMember or
		/// ProtoMember, so it is not serialized.
		/// </summary>
		public DateTime Timestamp { get; } = DateTime.Now;

		public override string ToString() => $"{GetType().Name} \"{Message}\" ({Duration})";
	}
}
