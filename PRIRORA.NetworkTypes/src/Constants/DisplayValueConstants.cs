namespace PRIRORA.NetworkTypes.Constants
{
	/// <summary>
	/// How a plain value is shown when nothing more particular is asked for.
	/// </summary>
	public static class DisplayValueConstants
	{
		public const DisplayAs Default = DisplayAs.Real;
	}
}
