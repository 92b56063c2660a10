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

		public FunctionId()
		{
		}

		public FunctionId(string name, AssignerRegularity regularity, int regular, int index)
			: base(name, regularity, regular, index)
		{
		}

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
