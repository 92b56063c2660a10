using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// An EQ curve: its response in dB at points spread evenly across the prepared frequency
	/// range, lowest frequency first.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class EQCurveDataValueEventArgs : ValueEventArgs
	{
		public EQCurveDataValueEventArgs()
		{
		}

		public EQCurveDataValueEventArgs(IEnumerable<float> dbResponsePlotPoints, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			DbResponsePlotPoints = new List<float>(dbResponsePlotPoints);
		}

		[DataMember]
		[ProtoMember(1)]
		public List<float> DbResponsePlotPoints { get; private set; } = new List<float>();
	}
}
