using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A real value with the string to show for it instead of the number.
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class CustomStringRealValueEventArgs : RealValueEventArgs
	{
		public CustomStringRealValueEventArgs()
		{
		}

		public CustomStringRealValueEventArgs(double realValue, string customString, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(realValue, surfaceId)
		{
			CustomString = customString;
		}

		[DataMember]
		[ProtoMember(1)]
		public string CustomString { get; private set; }

		public override string ToString() => base.ToString() + " CustomString:" + CustomString;
	}
}
