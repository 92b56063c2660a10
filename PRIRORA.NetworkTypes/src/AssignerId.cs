using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.Threading;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// What a control and a function are both named by: name, regularity, regular and index. The
	/// 64-bit hash of the four is the key the Assigner looks them up by; a location, where a
	/// subclass carries one, says where to look, not what is looked for.
	/// </summary>
	[DataContract]
	[ProtoContract]
	[ProtoInclude(100, typeof(FunctionId))]
	[ProtoInclude(101, typeof(ControlId))]
	public abstract class AssignerId : IEquatable<AssignerId>
	{
		private static readonly ConcurrentDictionary<string, ulong> s_nameHashes = new ConcurrentDictionary<string, ulong>();

		private ulong? m_hashU64;

		protected AssignerId()
		{
		}

		protected AssignerId(string name, AssignerRegularity regularity, int regular, int index)
		{
			Name = name;
			Regularity = regularity;
			Regular = regular;
			Index = index;
		}

		[DataMember]
		[ProtoMember(1)]
		public string Name { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public AssignerRegularity Regularity { get; private set; }

		[DataMember]
		[ProtoMember(3)]
		public int Regular { get; private set; }

		[DataMember]
		[ProtoMember(4)]
		public int Index { get; private set; }

		public ulong HashU64 => m_hashU64 ??= ComputeHashU64(Name, Regularity, Regular, Index, CacheStats);

		/// <summary>
		/// The four parts as one string, which two ids share exactly when they are equal.
		/// </summary>
		public string SignatureString() => $"{Name}|{Regularity}|{Regular}|{Index}";

		protected abstract HashCacheStats CacheStats { get; }

		public bool Equals(AssignerId other)
		{
			return other != null && (other is FunctionId) == (this is FunctionId) && other.HashU64 == HashU64 && other.Name == Name
				&& other.Regularity == Regularity && other.Regular == Regular && other.Index == Index;
		}

		public override bool Equals(object obj) => Equals(obj as AssignerId);

		public override int GetHashCode() => HashU64.GetHashCode();

		public override string ToString() => $"Name:\"{Name}\" Regularity:{Regularity} Regular:{Regular} Index:{Index}";

		/// <summary>
		/// FNV-1a over the name (cached per name), then the regularity, regular and index mixed in.
		/// </summary>
		protected static ulong ComputeHashU64(string name, AssignerRegularity regularity, int regular, int index, HashCacheStats stats)
		{
			name ??= string.Empty;
			if (s_nameHashes.TryGetValue(name, out ulong hash))
			{
				Interlocked.Increment(ref stats.Hits);
			}
			else
			{
				Interlocked.Increment(ref stats.Misses);
				hash = 14695981039346656037UL;
				foreach (char c in name)
				{
					hash = (hash ^ c) * 1099511628211UL;
				}

				s_nameHashes[name] = hash;
			}

			foreach (int part in new[] { (int)regularity, regular, index })
			{
				hash = (hash ^ (uint)part) * 1099511628211UL;
			}

			return hash;
		}

		protected static void ShowCacheStats(string title, HashCacheStats stats)
		{
			Console.WriteLine($"{title} cache: {s_nameHashes.Count} names hashed, {stats.Hits} hits, {stats.Misses} misses");
		}

		protected sealed class HashCacheStats
		{
			public long Hits;
			public long Misses;
		}
	}
}
