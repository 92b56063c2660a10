namespace PRIRORA.NetworkTypes
{
	/// <summary>
	/// Whether a name set by the user replaces the name or resets it to its default.
	/// </summary>
	public enum NameEditStatus
	{
		NameNotReset = 0,
		NameHasBeenReset = 1,
	}
}
