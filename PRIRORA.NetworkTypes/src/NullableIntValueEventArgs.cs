/*
 * Carries an optional whole-number value with the surface it came from. Null is kept as its own
 * state.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A whole number value that may be absent (null).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class NullableIntValueEventArgs : ValueEventArgs
	{
		public NullableIntValueEventArgs()
		{
		}

		/// <summary>
		/// The surface defaults to the internal one (0), for values made inside this program.
		/// </summary>
		public NullableIntValueEventArgs(int? nullableIntValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			NullableIntValue = nullableIntValue;
		}

		[DataMember]
		[ProtoMember(1)]
		public int? NullableIntValue { get; private set; }

		/// <summary>
		/// A null value prints as nothing after the label, because string concatenation turns null
		/// into empty text.
		/// </summary>
		public override string ToString() => base.ToString() + " NullableIntValue:" + NullableIntValue;
	}
}
