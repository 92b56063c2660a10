using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// The plugin's form of an EQ curve prepare.
	/// </summary>
	[ProtoContract]
	public class PluginEQCurveDataPrepareEventArgs
	{
	}
}
