using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// A group of meters shown by the GUI. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum GuiMeterGroup
	{
		[ProtoEnum(Name = "GuiMeterGroup_NotSet")] NotSet = 0,
	}
}
