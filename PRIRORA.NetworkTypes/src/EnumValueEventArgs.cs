/*
 * Carries one value of an enum type. Instances built with the public constructors are not marked
 * shared, so only the cached instances report CanBeConsideredImmutable.
 */
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A value of the enum TEnum. GetEnumValueEventArgs hands out one shared instance per enum
	/// value.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class EnumValueEventArgs<TEnum> : ValueEventArgs
		where TEnum : struct
	{
		/// <summary>
		/// Each closed generic type gets its own cache, since statics are per TEnum. Under
		/// contention GetOrAdd may run the factory more than once, but every caller gets the one
		/// stored instance.
		/// </summary>
		private static readonly ConcurrentDictionary<TEnum, EnumValueEventArgs<TEnum>> s_cache = new ConcurrentDictionary<TEnum, EnumValueEventArgs<TEnum>>();

		private readonly bool m_shared;

		public EnumValueEventArgs()
		{
		}

		public EnumValueEventArgs(TEnum enumValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			EnumValue = enumValue;
		}

		/// <summary>
		/// Cached instances pass no surface id to the base.
		/// </summary>
		private EnumValueEventArgs(TEnum enumValue, bool shared)
		{
			EnumValue = enumValue;
			m_shared = shared;
		}

		[DataMember]
		[ProtoMember(1)]
		public TEnum EnumValue { get; private set; }

		public string EnumValueName => EnumValue.ToString();

		public override bool CanBeConsideredImmutable => m_shared;

		public static EnumValueEventArgs<TEnum> GetEnumValueEventArgs(TEnum enumValue) => s_cache.GetOrAdd(enumValue, value => new EnumValueEventArgs<TEnum>(value, true));

		/// <summary>
		/// Equality needs the exact same runtime type, so a subclass holding the same enum value is
		/// not equal. The surface id is not compared.
		/// </summary>
		public override bool Equals(object obj) => obj is EnumValueEventArgs<TEnum> other && other.GetType() == GetType() && other.EnumValue.Equals(EnumValue);

		/// <summary>
		/// Hashes only the enum value, matching what Equals compares.
		/// </summary>
		public override int GetHashCode() => EnumValue.GetHashCode();

		public override string ToString() => base.ToString() + " EnumValue:" + EnumValue;
	}
}
