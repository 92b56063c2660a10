using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Prepare data for a regularity-and-regular function: the regularities it takes (null for all).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class RegularityRegularPrepareEventArgs : PrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public HashSet<AssignerRegularity> ValidRegularities { get; set; }
	}
}
