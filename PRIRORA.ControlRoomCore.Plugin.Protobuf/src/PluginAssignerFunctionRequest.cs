using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// A plugin's request for an assigner function.
	/// </summary>
	[ProtoContract]
	public class PluginAssignerFunctionRequest
	{
	}
}
