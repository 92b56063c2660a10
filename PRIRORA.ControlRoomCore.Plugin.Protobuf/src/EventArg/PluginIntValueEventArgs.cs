using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// An integer value sent to or from a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginIntValueEventArgs
	{
	}
}
