using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Real prepare data for a function that only takes the listed values.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class RestrictedRealPrepareEventArgs : RealPrepareEventArgs
	{
		[DataMember]
		[ProtoMember(1)]
		public HashSet<double> ValidValues { get; set; }
	}
}
