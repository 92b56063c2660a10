/*
 * Carries a regularity and one regular of it, with the source surface. One NotSet instance is
 * shared, and only that instance returns true for CanBeConsideredImmutable.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A regularity and a regular of it (for example PerChan 3). NotSet is a shared instance.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class RegularityRegularValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Built once, with regularity NotSet, regular 0 and the internal surface.
		/// </summary>
		public static RegularityRegularValueEventArgs NotSet { get; } = new RegularityRegularValueEventArgs(AssignerRegularity.NotSet, 0);

		public RegularityRegularValueEventArgs()
		{
		}

		public RegularityRegularValueEventArgs(AssignerRegularity regularity, int regular, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			Regularity = regularity;
			Regular = regular;
		}

		[DataMember]
		[ProtoMember(1)]
		public AssignerRegularity Regularity { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public int Regular { get; private set; }

		/// <summary>
		/// This is a reference check, so a fresh instance holding the same NotSet and 0 values
		/// still returns false.
		/// </summary>
		public override bool CanBeConsideredImmutable => ReferenceEquals(this, NotSet);

		public override string ToString() => $"{base.ToString()} Regularity:{Regularity} Regular:{Regular}";
	}
}
