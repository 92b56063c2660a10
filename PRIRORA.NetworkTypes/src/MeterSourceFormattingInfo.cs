using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// How a metered source sits in its format: its label, component type and position (X -1 left
	/// to 1 right, Y 0 front upwards to the rear, Z 0 main layer to 1 top layer).
	/// </summary>
	[DataContract]
	[ProtoContract]
	public class MeterSourceFormattingInfo
	{
		public MeterSourceFormattingInfo()
		{
		}

		public MeterSourceFormattingInfo(string label, FormatComponentType componentType, double xPos, double yPos = 0, double zPos = 0)
		{
			Label = label;
			ComponentType = componentType;
			XPos = xPos;
			YPos = yPos;
			ZPos = zPos;
		}

		[DataMember]
		[ProtoMember(1)]
		public string Label { get; private set; }

		[DataMember]
		[ProtoMember(2)]
		public FormatComponentType ComponentType { get; private set; }

		[DataMember]
		[ProtoMember(3)]
		public double XPos { get; private set; }

		[DataMember]
		[ProtoMember(4)]
		public double YPos { get; private set; }

		[DataMember]
		[ProtoMember(5)]
		public double ZPos { get; private set; }

		public override string ToString() => $"{Label} {ComponentType} ({XPos}, {YPos}, {ZPos})";
	}
}
