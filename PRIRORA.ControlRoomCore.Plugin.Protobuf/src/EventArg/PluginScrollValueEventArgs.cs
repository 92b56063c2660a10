using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// A scroll value sent to or from a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginScrollValueEventArgs
	{
	}
}
