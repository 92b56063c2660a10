using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for an enum function: the entries it takes, in display order (null for all).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class EnumPrepareEventArgs<TEnum> : PrepareEventArgs
		where TEnum : struct
	{
		public IReadOnlyList<TEnum> ValidEnumEntries { get; set; }
	}
}
