using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// A meter configuration sent to a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginMeterConfigurationValueEventArgs
	{
	}
}
