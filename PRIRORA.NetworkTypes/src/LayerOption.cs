using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// The layer a surface screen shows. Each member's ProtoEnum name carries the type prefix, so the schema's names stay unique.
	/// </summary>
	public enum LayerOption
	{
		[ProtoEnum(Name = "LayerOption_None")] None = 0,
		[ProtoEnum(Name = "LayerOption_All")] All = 1,
		[ProtoEnum(Name = "LayerOption_LayerA")] LayerA = 2,
		[ProtoEnum(Name = "LayerOption_Chanstrip")] Chanstrip = 3,
		[ProtoEnum(Name = "LayerOption_Plugin")] Plugin = 4,
		[ProtoEnum(Name = "LayerOption_LinkOrPlugin")] LinkOrPlugin = 5,
		[ProtoEnum(Name = "LayerOption_MidiCc")] MidiCc = 6,
		[ProtoEnum(Name = "LayerOption_AboutBox")] AboutBox = 7,
		[ProtoEnum(Name = "LayerOption_Disconnect")] Disconnect = 8,
		[ProtoEnum(Name = "LayerOption_NoMajorAdjustments")] NoMajorAdjustments = 9,
		[ProtoEnum(Name = "LayerOption_HuiChannelMode")] HuiChannelMode = 10,
		[ProtoEnum(Name = "LayerOption_HuiSendChSel")] HuiSendChSel = 11,
		[ProtoEnum(Name = "LayerOption_HuiSendGroup")] HuiSendGroup = 12,
	}
}
