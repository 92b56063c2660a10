/*
 * Carries whole numbers as a set, so order is not kept and duplicates collapse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A set of whole numbers.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class IntHashSetValueEventArgs : ValueEventArgs
	{
		public IntHashSetValueEventArgs()
		{
		}

		public IntHashSetValueEventArgs(IEnumerable<int> values, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// For example, input 3, 3, 5 gives two entries. A null sequence throws
			// ArgumentNullException.
			IntHashSet = new HashSet<int>(values);
		}

		[DataMember]
		[ProtoMember(1)]
		public HashSet<int> IntHashSet { get; private set; } = new HashSet<int>();

		/// <summary>
		/// HashSet enumeration order is not guaranteed, so the printed order need not match the
		/// input.
		/// </summary>
		public override string ToString() => base.ToString() + " IntHashSet:[" + string.Join(", ", IntHashSet) + "]";
	}
}
