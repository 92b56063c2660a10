/*
 * A boolean value. Its two shared instances are the only ones that report themselves as immutable.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A true or false value. True and False are shared instances.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class BoolValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// Both are made with the private constructor, which marks them shared and keeps the base's
		/// default surface id.
		/// </summary>
		public static BoolValueEventArgs True { get; } = new BoolValueEventArgs(true, true);
		public static BoolValueEventArgs False { get; } = new BoolValueEventArgs(false, true);

		private readonly bool m_shared;

		public BoolValueEventArgs()
		{
		}

		public BoolValueEventArgs(bool value, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			BoolValue = value;
		}

		private BoolValueEventArgs(bool value, bool shared)
		{
			BoolValue = value;
			m_shared = shared;
		}

		[DataMember]
		[ProtoMember(1)]
		public bool BoolValue { get; private set; }

		/// <summary>
		/// A value built with either public constructor returns false here.
		/// </summary>
		public override bool CanBeConsideredImmutable => m_shared;

		public static BoolValueEventArgs GetBoolValueEventArgs(bool value) => value ? True : False;

		/// <summary>
		/// Equal only when the runtime types match exactly and the booleans match; the surface id
		/// is not compared.
		/// </summary>
		public override bool Equals(object obj) => obj is BoolValueEventArgs other && other.GetType() == GetType() && other.BoolValue == BoolValue;

		public override int GetHashCode() => BoolValue.GetHashCode();

		public override string ToString() => base.ToString() + " BoolValue:" + BoolValue;
	}
}
