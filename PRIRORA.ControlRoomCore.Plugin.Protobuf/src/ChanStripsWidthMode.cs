using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Width of the channel strips. The proto name of Full is ChanStrips_WidthFull.
	/// </summary>
	public enum ChanStripsWidthMode
	{
		[ProtoEnum(Name = "ChanStrips_WidthFull")] Full = 0,
	}
}
