using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Meter data sent by a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginMeterDataMessage
	{
	}
}
