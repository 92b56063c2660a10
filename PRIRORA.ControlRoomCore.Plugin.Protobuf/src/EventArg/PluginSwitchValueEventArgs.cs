using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// A switch event sent to or from a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginSwitchValueEventArgs
	{
		[ProtoMember(1)]
		public SwitchEventType m_switchValue { get; set; }
	}
}
