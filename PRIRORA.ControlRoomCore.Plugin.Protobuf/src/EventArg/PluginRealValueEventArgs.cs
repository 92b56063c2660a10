using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// A real value sent to or from a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginRealValueEventArgs
	{
	}
}
