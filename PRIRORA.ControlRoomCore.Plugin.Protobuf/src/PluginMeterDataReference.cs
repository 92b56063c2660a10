using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Refers a plugin to meter data.
	/// </summary>
	[ProtoContract]
	public class PluginMeterDataReference
	{
	}
}
