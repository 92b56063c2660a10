using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for a meter function: the metered sources in order, each with its slot and its
	/// place in the format, and how the meter is to treat them.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class MeterPrepareEventArgs : PrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public List<SourceInfo> SourceInfoList { get; private set; } = new List<SourceInfo>();

		/// <summary>
		/// The source's values already rise and fall as a meter should, so the meter shows them as
		/// they come.
		/// </summary>
		[DataMember]
		[ProtoMember(2)]
		public bool BallisticsAlreadyApplied { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public MeterOverloadDisplayMode MeterOverloadDisplayMode { get; set; }

		public override string ToString()
		{
			return $"{base.ToString()} Sources:[{string.Join(", ", SourceInfoList.Select(s => s.ToString()))}] BallisticsAlreadyApplied:{BallisticsAlreadyApplied} MeterOverloadDisplayMode:{MeterOverloadDisplayMode}";
		}

		[DataContract]
		[ProtoContract]
		public class SourceInfo
		{
			public SourceInfo()
			{
			}

			public SourceInfo(MeterEntry meterEntry, MeterSourceFormattingInfo formattingInfo)
			{
				MeterEntry = meterEntry;
				FormattingInfo = formattingInfo;
			}

			[DataMember]
			[ProtoMember(1)]
			public MeterEntry MeterEntry { get; private set; }

			[DataMember]
			[ProtoMember(2)]
			public MeterSourceFormattingInfo FormattingInfo { get; private set; }

			public override string ToString() => $"{MeterEntry} {FormattingInfo}";
		}
	}
}
