using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Whether a function's output is to be shown. Names that mean the same state have the same
	/// value: Validated, IsValid, AreAValid, ReadWrite, InputAndOutput, Output, Led,
	/// Receiving, Animation and FromInterpreter are Valid;
	/// NotValid, InputOnly, Unavailable, Ignore and Invalid_Output_Disabled are Invalid.
	/// </summary>
	public enum OutputValidity
	{
		[ProtoEnum(Name = "OutputValidity_NotSpecified")] NotSpecified = 0,
		[ProtoEnum(Name = "OutputValidity_Valid")] Valid = 1,
		[ProtoEnum(Name = "OutputValidity_Invalid")] Invalid = 2,
		[ProtoEnum(Name = "OutputValidity_OutputNotRequired")] OutputNotRequired = 3,
		[ProtoEnum(Name = "OutputValidity_Internal")] Internal = 5,
		[ProtoEnum(Name = "OutputValidity_Empty")] Empty = 6,
		[ProtoEnum(Name = "OutputValidity_NoFn")] NoFn = 7,
		[ProtoEnum(Name = "OutputValidity_Validated")] Validated = Valid,
		[ProtoEnum(Name = "OutputValidity_IsValid")] IsValid = Valid,
		[ProtoEnum(Name = "OutputValidity_AreAValid")] AreAValid = Valid,
		[ProtoEnum(Name = "OutputValidity_ReadWrite")] ReadWrite = Valid,
		[ProtoEnum(Name = "OutputValidity_InputAndOutput")] InputAndOutput = Valid,
		[ProtoEnum(Name = "OutputValidity_Output")] Output = Valid,
		[ProtoEnum(Name = "OutputValidity_Led")] Led = Valid,
		[ProtoEnum(Name = "OutputValidity_Receiving")] Receiving = Valid,
		[ProtoEnum(Name = "OutputValidity_Animation")] Animation = Valid,
		[ProtoEnum(Name = "OutputValidity_FromInterpreter")] FromInterpreter = Valid,
		[ProtoEnum(Name = "OutputValidity_NotValid")] NotValid = Invalid,
		[ProtoEnum(Name = "OutputValidity_InputOnly")] InputOnly = Invalid,
		[ProtoEnum(Name = "OutputValidity_Unavailable")] Unavailable = Invalid,
		[ProtoEnum(Name = "OutputValidity_Ignore")] Ignore = Invalid,
		[ProtoEnum(Name = "OutputValidity_Invalid_Output_Disabled")] Invalid_Output_Disabled = Invalid,
	}
}
