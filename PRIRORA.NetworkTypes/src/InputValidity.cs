using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Whether a function takes input. Names that mean the same state have the same value:
	/// Validated, IsValid, ReadWrite, InputAndOutput, Control (input from controls) and
	/// FromInputSocket are Valid; NotValid, OutputOnly, Unavailable
	/// and Ignore are Invalid. NotSpecified (0) is what an uncollated prepare holds.
	/// </summary>
	public enum InputValidity
	{
		[ProtoEnum(Name = "InputValidity_NotSpecified")] NotSpecified = 0,
		[ProtoEnum(Name = "InputValidity_Valid")] Valid = 1,
		[ProtoEnum(Name = "InputValidity_Invalid")] Invalid = 2,
		[ProtoEnum(Name = "InputValidity_InputNotRequired")] InputNotRequired = 3,
		[ProtoEnum(Name = "InputValidity_Internal")] Internal = 4,
		[ProtoEnum(Name = "InputValidity_Empty")] Empty = 5,
		[ProtoEnum(Name = "InputValidity_NoFn")] NoFn = 6,
		[ProtoEnum(Name = "InputValidity_Validated")] Validated = Valid,
		[ProtoEnum(Name = "InputValidity_IsValid")] IsValid = Valid,
		[ProtoEnum(Name = "InputValidity_ReadWrite")] ReadWrite = Valid,
		[ProtoEnum(Name = "InputValidity_InputAndOutput")] InputAndOutput = Valid,
		[ProtoEnum(Name = "InputValidity_Control")] Control = Valid,
		[ProtoEnum(Name = "InputValidity_FromInputSocket")] FromInputSocket = Valid,
		[ProtoEnum(Name = "InputValidity_NotValid")] NotValid = Invalid,
		[ProtoEnum(Name = "InputValidity_OutputOnly")] OutputOnly = Invalid,
		[ProtoEnum(Name = "InputValidity_Unavailable")] Unavailable = Invalid,
		[ProtoEnum(Name = "InputValidity_Ignore")] Ignore = Invalid,
	}
}
