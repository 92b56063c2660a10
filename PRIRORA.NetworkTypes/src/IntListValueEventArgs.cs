/*
 * Carries whole numbers as a list copied from the caller's sequence, keeping order and duplicates.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A list of whole numbers, in order.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class IntListValueEventArgs : ValueEventArgs
	{
		public IntListValueEventArgs()
		{
		}

		public IntListValueEventArgs(IEnumerable<int> values, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// Input 3, 3, 5 stays three entries. A null sequence throws ArgumentNullException.
			IntListValue = new List<int>(values);
		}

		[DataMember]
		[ProtoMember(1)]
		public List<int> IntListValue { get; private set; } = new List<int>();

		public override string ToString() => base.ToString() + " IntListValue:[" + string.Join(", ", IntListValue) + "]";
	}
}
