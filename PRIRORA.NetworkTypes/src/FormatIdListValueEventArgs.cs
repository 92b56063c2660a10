/*
 * Carries format ids in the order given, duplicates kept, as a list copied from the caller's
 * sequence.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A list of formats, by their ids.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class FormatIdListValueEventArgs : ValueEventArgs
	{
		public FormatIdListValueEventArgs()
		{
		}

		public FormatIdListValueEventArgs(IEnumerable<int> values, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// Copying means later changes to the caller's collection do not reach this value. A
			// null sequence throws ArgumentNullException.
			FormatIdList = new List<int>(values);
		}

		/// <summary>
		/// The initializer keeps the list non-null when the parameterless constructor is used.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public List<int> FormatIdList { get; private set; } = new List<int>();

		public override string ToString() => base.ToString() + " FormatIdList:[" + string.Join(", ", FormatIdList) + "]";
	}
}
