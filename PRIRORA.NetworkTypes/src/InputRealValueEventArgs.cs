using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A real input that says how functions linked to its function follow it.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class InputRealValueEventArgs : RealValueEventArgs
	{
		public InputRealValueEventArgs()
		{
		}

		public InputRealValueEventArgs(double realValue, RealValueLinkingMode linkingMode, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(realValue, surfaceId)
		{
			LinkingMode = linkingMode;
		}

		[DataMember]
		[ProtoMember(1)]
		public RealValueLinkingMode LinkingMode { get; private set; }

		public override string ToString() => base.ToString() + " LinkingMode:" + LinkingMode;
	}
}
