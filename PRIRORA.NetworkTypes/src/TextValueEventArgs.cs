/*
 * Carries a text value. EmptyString is the one instance marked immutable, and equality looks only
 * at the text.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A text value; TxtValue may be null.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class TextValueEventArgs : ValueEventArgs
	{
		public static TextValueEventArgs EmptyString { get; } = new TextValueEventArgs(string.Empty, true);

		private readonly bool m_shared;

		public TextValueEventArgs()
		{
		}

		public TextValueEventArgs(string txtValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			TxtValue = txtValue;
		}

		private TextValueEventArgs(string txtValue, bool shared)
		{
			TxtValue = txtValue;
			m_shared = shared;
		}

		[DataMember]
		[ProtoMember(1)]
		public string TxtValue { get; private set; }

		public override bool CanBeConsideredImmutable => m_shared;

		/// <summary>
		/// Equal only to an object of exactly the same runtime type with the same text. SurfaceId
		/// isn't compared, so "abc" from surfaces 1 and 2 counts as equal.
		/// </summary>
		public override bool Equals(object obj) => obj is TextValueEventArgs other && other.GetType() == GetType() && other.TxtValue == TxtValue;

		/// <summary>
		/// Matches Equals: null text hashes to 0.
		/// </summary>
		public override int GetHashCode() => TxtValue?.GetHashCode() ?? 0;

		public override string ToString() => base.ToString() + " TxtValue:" + TxtValue;
	}
}
