using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// The plugin's form of a scroll prepare.
	/// </summary>
	[ProtoContract]
	public class PluginScrollPrepareEventArgs
	{
	}
}
