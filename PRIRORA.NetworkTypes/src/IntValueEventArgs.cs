/*
 * Carries one whole number, with value equality and a hash taken from the number alone.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A whole number value.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class IntValueEventArgs : ValueEventArgs
	{
		public IntValueEventArgs()
		{
		}

		public IntValueEventArgs(int intValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			IntValue = intValue;
		}

		[DataMember]
		[ProtoMember(1)]
		public int IntValue { get; private set; }

		/// <summary>
		/// Invariant culture keeps the text the same on every machine, with no group separators:
		/// 1200 prints as "1200".
		/// </summary>
		public string ToDisplayString() => IntValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

		/// <summary>
		/// The exact runtime type must match, and the surface id is not compared.
		/// </summary>
		public override bool Equals(object obj) => obj is IntValueEventArgs other && other.GetType() == GetType() && other.IntValue == IntValue;

		/// <summary>
		/// The value itself is the hash, so equal values hash alike as Equals requires.
		/// </summary>
		public override int GetHashCode() => IntValue;

		public override string ToString() => base.ToString() + " IntValue:" + IntValue;
	}
}
