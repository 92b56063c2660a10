/*
 * Pairs a FunctionId with the location the function is at, serialized as field 1 of this type. It
 * keeps its own static HashCacheStats and hands it to the base through the CacheStats override, so
 * this type's counts stay apart from the base type's.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A FunctionId with the location to find the function at.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class NetworkFunctionId : FunctionId
	{
		private static readonly HashCacheStats s_cacheStats = new HashCacheStats();

		public NetworkFunctionId()
		{
		}

		public NetworkFunctionId(string name, AssignerRegularity regularity, int regular, int index, AssignerFunctionLocation location)
			: base(name, regularity, regular, index)
		{
			Location = location;
		}

		/// <summary>
		/// Copies the name, regularity, regular and index of an existing id, so the new id names
		/// the same function at the given location.
		/// </summary>
		public NetworkFunctionId(FunctionId functionId, AssignerFunctionLocation functionLocation)
			: this(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, functionLocation)
		{
		}

		[DataMember]
		[ProtoMember(1)]
		public AssignerFunctionLocation Location { get; private set; }

		protected override HashCacheStats CacheStats => s_cacheStats;

		public override string ToString() => base.ToString() + " Location:" + Location;

		/// <summary>
		/// The new modifier hides the base's static method, so a call made through this type
		/// reports this type's counters under its own name.
		/// </summary>
		public new static void ShowCacheStats()
		{
			ShowCacheStats("NetworkFunctionId", s_cacheStats);
		}
	}
}
