using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for an encrypted text function: the password that text sent to it must be
	/// encrypted with.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class EncryptedTextPrepareEventArgs : PrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public string Password { get; set; }
	}
}
