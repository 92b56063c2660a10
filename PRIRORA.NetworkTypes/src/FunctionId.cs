using System.Collections.Concurrent;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Names an assignable function.
	/// </summary>
	[DataContract]
	[ProtoContract]
	[ProtoInclude(100, typeof(NetworkFunctionId))]
	public class FunctionId : AssignerId
	{
		private static readonly HashCacheStats s_cacheStats = new HashCacheStats();
		private static readonly ConcurrentDictionary<FunctionId, FunctionId> s_interned = new ConcurrentDictionary<FunctionId, FunctionId>();

		public FunctionId()
		{
		}

		public FunctionId(string name, AssignerRegularity regularity, int regular = 0, int index = 0)
			: base(name, regularity, regular, index)
		{
		}

		/// <summary>
		/// The one shared instance equal to this id, so that holders of many ids keep one copy of
		/// each. An id carrying a location is its own: locations are not part of equality.
		/// </summary>
		public FunctionId Intern() => GetType() == typeof(FunctionId) ? s_interned.GetOrAdd(this, this) : this;

		protected override HashCacheStats CacheStats => s_cacheStats;

		public static ulong GetHashCodeU64(string name, AssignerRegularity regularity, int regular, int index)
		{
			return ComputeHashU64(name, regularity, regular, index, s_cacheStats);
		}

		public static void ShowCacheStats()
		{
			ShowCacheStats("FunctionId", s_cacheStats);
		}
	}
}
