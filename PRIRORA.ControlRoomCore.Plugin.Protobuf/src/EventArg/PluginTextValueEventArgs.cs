using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// A text value sent to a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginTextValueEventArgs
	{
	}
}
