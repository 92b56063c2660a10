using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A real value to display together with the value in effect (for example a slave's own level
	/// and the level its masters make of it).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class DisplayRealValueEventArgs : RealValueEventArgs
	{
		public DisplayRealValueEventArgs()
		{
		}

		public DisplayRealValueEventArgs(double realValue, double effectiveValue, short surfaceId = PRIRORA.NetworkTypes.SurfaceId.DefaultInternalIntId)
			: base(realValue, surfaceId)
		{
			EffectiveValue = effectiveValue;
		}

		[DataMember]
		[ProtoMember(1)]
		public double EffectiveValue { get; private set; }

		public static DisplayRealValueEventArgs GetDisplayRealValueEventArgs(double realValue, double effectiveValue) => new DisplayRealValueEventArgs(realValue, effectiveValue);

		public override bool Equals(object obj) => base.Equals(obj) && ((DisplayRealValueEventArgs)obj).EffectiveValue.Equals(EffectiveValue);

		public override int GetHashCode() => base.GetHashCode();

		public override string ToString() => base.ToString() + " EffectiveValue:" + EffectiveValue.ToString(CultureInfo.InvariantCulture);
	}
}
