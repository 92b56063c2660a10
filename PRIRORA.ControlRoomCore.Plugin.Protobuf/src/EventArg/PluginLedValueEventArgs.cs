using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf.EventArg
{
	/// <summary>
	/// An LED state sent to a plugin.
	/// </summary>
	[ProtoContract]
	public class PluginLedValueEventArgs
	{
		[ProtoMember(1)]
		public LedStatus m_ledStatus { get; set; }
	}
}
