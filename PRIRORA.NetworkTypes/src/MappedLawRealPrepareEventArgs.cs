using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Real prepare data for a knob whose travel follows a piecewise map: each control reference point
	/// gives the function value at it; the first and last sections may hold a constant value.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class MappedLawRealPrepareEventArgs : RealPrepareEventArgs
	{
		public IReadOnlyList<double> MappedControlRefPoints { get; set; }

		public IReadOnlyList<double> MappedFunctionValues { get; set; }

		[DataMember]
		[ProtoMember(1)]
		public bool FirstSectionConstantValue { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public bool LastSectionConstantValue { get; set; }
	}
}
