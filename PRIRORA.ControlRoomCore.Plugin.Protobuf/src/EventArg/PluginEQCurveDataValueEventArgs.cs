using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// EQ curve data sent to a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginEQCurveDataValueEventArgs
	{
	}
}
