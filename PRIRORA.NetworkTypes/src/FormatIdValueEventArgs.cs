/*
 * Carries a single format id with the surface id handed to the base.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A format, by its id.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class FormatIdValueEventArgs : ValueEventArgs
	{
		public FormatIdValueEventArgs()
		{
		}

		public FormatIdValueEventArgs(int formatId, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			FormatId = formatId;
		}

		[DataMember]
		[ProtoMember(1)]
		public int FormatId { get; private set; }

		/// <summary>
		/// For example, FormatId 7 appends " FormatId:7" to the base text.
		/// </summary>
		public override string ToString() => base.ToString() + " FormatId:" + FormatId;
	}
}
