namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Whether a function's output is to be shown. Names that mean the same state have the same
	/// value: Validated, IsValid, AreAValid, ReadWrite, InputAndOutput, Output and Led are Valid;
	/// NotValid, InputOnly, Unavailable, Ignore and Invalid_Output_Disabled are Invalid.
	/// </summary>
	public enum OutputValidity
	{
		NotSpecified = 0,
		Valid = 1,
		Invalid = 2,
		OutputNotRequired = 3,
		Receiving = 4,
		Internal = 5,
		Empty = 6,
		NoFn = 7,
		Animation = 8,
		FromInterpreter = 9,
		Validated = Valid,
		IsValid = Valid,
		AreAValid = Valid,
		ReadWrite = Valid,
		InputAndOutput = Valid,
		Output = Valid,
		Led = Valid,
		NotValid = Invalid,
		InputOnly = Invalid,
		Unavailable = Invalid,
		Ignore = Invalid,
		Invalid_Output_Disabled = Invalid,
	}
}
