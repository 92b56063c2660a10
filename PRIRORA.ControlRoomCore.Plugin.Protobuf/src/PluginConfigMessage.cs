using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Configuration sent by a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginConfigMessage
	{
	}
}
