using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// A gesture sent to or from a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginGestureValueEventArgs
	{
	}
}
