using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// The plugin's form of an integer prepare.
	/// </summary>
	[ProtoContract]
	public class PluginIntPrepareEventArgs
	{
	}
}
