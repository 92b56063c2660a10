using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A name the user has entered (empty when reset), with whether it resets the name.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class LongNameSetValueEventArgs : TextValueEventArgs
	{
		public LongNameSetValueEventArgs()
		{
		}

		public LongNameSetValueEventArgs(string name, NameEditStatus nameEditStatus)
			: base(name)
		{
			NameEditStatus = nameEditStatus;
		}

		[DataMember]
		[ProtoMember(1)]
		public NameEditStatus NameEditStatus { get; private set; }

		public override string ToString() => base.ToString() + " NameEditStatus:" + NameEditStatus;
	}
}
