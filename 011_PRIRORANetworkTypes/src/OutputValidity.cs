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
		NotSpecified = 0,
		Valid = 1,
		Invalid = 2,
		OutputNotRequired = 3,
		Internal = 5,
		Empty = 6,
		NoFn = 7,
		Validated = Valid,
		IsValid = Valid,
		AreAValid = Valid,
		ReadWrite = Valid,
		InputAndOutput = Valid,
		Output = Valid,
		Led = Valid,
		Receiving = Valid,
		Animation = Valid,
		FromInterpreter = Valid,
		NotValid = Invalid,
		InputOnly = Invalid,
		Unavailable = Invalid,
		Ignore = Invalid,
		Invalid_Output_Disabled = Invalid,
	}
}
