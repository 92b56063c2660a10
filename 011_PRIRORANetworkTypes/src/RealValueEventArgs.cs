using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A real (double) value.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class RealValueEventArgs : ValueEventArgs
	{
		public RealValueEventArgs()
		{
		}

		public RealValueEventArgs(double value, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(surfaceId)
		{
			RealValue = value;
		}

		[DataMember]
		[ProtoMember(1)]
		public double RealValue { get; private set; }

		public override string ToString() => base.ToString() + " RealValue:" + RealValue;
	}
}
