/*
 * Carries an ordered list of regularities with the source surface. The list is protobuf field 1.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A list of regularities.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class RegularityListValueEventArgs : ValueEventArgs
	{
		public RegularityListValueEventArgs()
		{
		}

		public RegularityListValueEventArgs(IEnumerable<AssignerRegularity> values, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// Copies the given sequence, so later changes to the caller's collection do not reach
			// this list. A null sequence throws.
			RegularityListValue = new List<AssignerRegularity>(values);
		}

		[DataMember]
		[ProtoMember(1)]
		public List<AssignerRegularity> RegularityListValue { get; private set; } = new List<AssignerRegularity>();

		public override string ToString() => base.ToString() + " RegularityListValue:[" + string.Join(", ", RegularityListValue) + "]";
	}
}
