using ProtoBuf;

namespace PRIRORA.ControlRoomCore.Plugin.Protobuf
{
	/// <summary>
	/// Colour of the 4K E equaliser. Every member carries a ProtoEnum name with the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum Plugin4kEEqColour
	{
		[ProtoEnum(Name = "Plugin4kEEqColour_Brown")] Brown = 0,
	}
}
