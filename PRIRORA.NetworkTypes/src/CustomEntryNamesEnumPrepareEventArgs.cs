using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Enum prepare data with the names to show for some entries instead of their own.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class CustomEntryNamesEnumPrepareEventArgs<TEnum> : EnumPrepareEventArgs<TEnum>
		where TEnum : struct
	{
		public IReadOnlyDictionary<TEnum, string> CustomEntryNames { get; private set; }

		public void SetCustomEntryNames(Dictionary<TEnum, string> customEntryNames)
		{
			CustomEntryNames = customEntryNames;
		}
	}
}
