using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for an enum function: the entries it takes, in display order (null for all),
	/// with their names (descriptions) and short names (member names).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class EnumPrepareEventArgs<TEnum> : PrepareEventArgs
		where TEnum : struct
	{
		public IReadOnlyList<TEnum> ValidEnumEntries { get; set; }

		public string[] ValidEnumEntryNames => Entries.Select(entry => ((Enum)(object)entry).ToDescription()).ToArray();

		public string[] ValidEnumEntryShortNames => Entries.Select(entry => entry.ToString()).ToArray();

		private IEnumerable<TEnum> Entries => ValidEnumEntries ?? Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
	}
}
