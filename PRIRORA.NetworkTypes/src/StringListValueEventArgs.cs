/*
 * Carries an ordered list of strings with the source surface. The list is protobuf field 1.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A list of strings, in order (for example legends).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class StringListValueEventArgs : ValueEventArgs
	{
		public StringListValueEventArgs()
		{
		}

		public StringListValueEventArgs(IEnumerable<string> values, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			// Copies the sequence and keeps its order. A null sequence throws, but null items are
			// kept.
			StringListValue = new List<string>(values);
		}

		[DataMember]
		[ProtoMember(1)]
		public List<string> StringListValue { get; private set; } = new List<string>();

		/// <summary>
		/// Null items join as empty text.
		/// </summary>
		public override string ToString() => base.ToString() + " StringListValue:[" + string.Join(", ", StringListValue) + "]";
	}
}
