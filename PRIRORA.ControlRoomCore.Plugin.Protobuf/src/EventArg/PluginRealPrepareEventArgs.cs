using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// The plugin's form of RealPrepareEventArgs.
	/// </summary>
	[ProtoContract]
	public class PluginRealPrepareEventArgs
	{
	}
}
