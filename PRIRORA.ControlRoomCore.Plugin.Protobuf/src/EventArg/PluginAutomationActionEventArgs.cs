using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// An automation action sent to or from a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginAutomationActionEventArgs
	{
	}
}
