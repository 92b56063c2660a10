using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// The plugin's form of PrepareEventArgs; the exporter gives BaseColour tag 4.
	/// </summary>
	[ProtoContract]
	public class PluginPrepareEventArgs
	{
		[ProtoMember(4)]
		public LedColourType BaseColour { get; set; }
	}
}
