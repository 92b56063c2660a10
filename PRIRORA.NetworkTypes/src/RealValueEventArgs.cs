using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A real (double) value. GetRealValueEventArgs hands out shared instances for the values most
	/// used, so repeated values cost no allocation.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class RealValueEventArgs : ValueEventArgs
	{
		/// <summary>
		/// At most this many distinct values are kept shared; values past it are made afresh.
		/// </summary>
		private const int MaxCachedValues = 4096;

		private static readonly ConcurrentDictionary<double, RealValueEventArgs> s_cache = new ConcurrentDictionary<double, RealValueEventArgs>();

		private readonly bool m_shared;

		public RealValueEventArgs()
		{
		}

		public RealValueEventArgs(double realValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			RealValue = realValue;
		}

		private RealValueEventArgs(double realValue, bool shared)
		{
			RealValue = realValue;
			m_shared = shared;
		}

		[DataMember]
		[ProtoMember(1)]
		public double RealValue { get; private set; }

		/// <summary>
		/// The value rounded to the nearest whole number (halves to even).
		/// </summary>
		public int RealValueAsInt => System.Convert.ToInt32(RealValue);

		public override bool CanBeConsideredImmutable => m_shared;

		public static RealValueEventArgs Zero => GetRealValueEventArgs(0);

		public static RealValueEventArgs GetRealValueEventArgs(double realValue)
		{
			if (s_cache.TryGetValue(realValue, out var cached))
			{
				return cached;
			}

			var created = new RealValueEventArgs(realValue, true);
			if (s_cache.Count < MaxCachedValues)
			{
				s_cache.TryAdd(realValue, created);
			}

			return created;
		}

		public override bool Equals(object obj) => obj is RealValueEventArgs other && other.GetType() == GetType() && other.RealValue.Equals(RealValue);

		public override int GetHashCode() => RealValue.GetHashCode();

		public override string ToString() => base.ToString() + " RealValue:" + RealValue.ToString(CultureInfo.InvariantCulture);
	}
}
