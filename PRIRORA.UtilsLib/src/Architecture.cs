namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Whether the process runs as 32-bit or 64-bit code.
	/// </summary>
	public enum Architecture
	{
		X86,
		X64,
	}
}
