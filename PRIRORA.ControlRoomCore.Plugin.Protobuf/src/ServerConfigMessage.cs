using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Configuration sent to a plugin by the server.
	/// </summary>
	[ProtoContract]
	public class ServerConfigMessage
	{
	}
}
