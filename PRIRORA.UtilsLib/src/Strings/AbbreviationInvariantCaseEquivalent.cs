namespace PRIRORA.UtilsLib.Strings
{
	/// <summary>
	/// The case an abbreviation is given when it replaces a word.
	/// </summary>
	public enum AbbreviationInvariantCaseEquivalent
	{
		None,
		UpperInvariant,
		LowerInvariant,
		PascalInvariant,
	}
}
