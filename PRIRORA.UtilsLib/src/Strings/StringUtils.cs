/*
 * Replaces each ordinary space with U+00A0 so text does not wrap at that point.
 */
namespace PRIRORA.UtilsLib.Strings
{
	public static class StringUtils
	{
		public static string ReplaceSpacesWithNonBreakingSpaces(this string sourceString)
		{
			return sourceString.Replace(" ", "\u00A0");
		}
	}
}
