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
		NotSpecified = 0,
		Valid = 1,
		Invalid = 2,
		InputNotRequired = 3,
		Internal = 4,
		Empty = 5,
		NoFn = 6,
		Validated = Valid,
		IsValid = Valid,
		ReadWrite = Valid,
		InputAndOutput = Valid,
		Control = Valid,
		FromInputSocket = Valid,
		NotValid = Invalid,
		OutputOnly = Invalid,
		Unavailable = Invalid,
		Ignore = Invalid,
	}
}
