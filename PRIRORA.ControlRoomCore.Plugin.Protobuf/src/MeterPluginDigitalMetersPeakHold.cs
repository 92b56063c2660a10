using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Peak hold of the meter plugin's digital meters. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum MeterPluginDigitalMetersPeakHold
	{
		[ProtoEnum(Name = "MeterPluginDigitalMetersPeakHold_PeakHold_Off")] PeakHold_Off = 0,
	}
}
