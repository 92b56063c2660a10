/*
 * Names an assignable control by the four parts held in AssignerId.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Names an assignable control.
	/// </summary>
	[DataContract]
	[ProtoContract]
	[ProtoInclude(100, typeof(NetworkControlId))]
	public class ControlId : AssignerId
	{
		/// <summary>
		/// Counts name-hash cache hits and misses for control ids on their own.
		/// </summary>
		private static readonly HashCacheStats s_cacheStats = new HashCacheStats();

		public ControlId()
		{
		}

		public ControlId(string name, AssignerRegularity regularity, int regular, int index)
			: base(name, regularity, regular, index)
		{
		}

		protected override HashCacheStats CacheStats => s_cacheStats;
	}
}
