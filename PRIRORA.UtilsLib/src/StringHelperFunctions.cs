using System.Linq;

namespace PRIRORA.UtilsLib
{
	public static class StringHelperFunctions
	{
		/// <summary>
		/// The upper-case letters of the string, in order: "VERsion" gives "VER".
		/// </summary>
		public static string JustUpper(string text)
		{
			return new string(text.Where(char.IsUpper).ToArray());
		}

		/// <summary>
		/// The string with its first character in upper case.
		/// </summary>
		public static string FirstToUpper(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}

			return char.ToUpperInvariant(text[0]) + text.Substring(1);
		}

		/// <summary>
		/// The string cut to at most maxLength characters.
		/// </summary>
		public static string Truncate(this string text, int maxLength)
		{
			if (text == null || text.Length <= maxLength)
			{
				return text;
			}

			return text.Substring(0, maxLength);
		}

		/// <summary>
		/// The string made to fit maxLength characters the StringCompactLibrary way: common words
		/// abbreviated, then vowels that follow a letter dropped, then cut with an ellipsis.
		/// </summary>
		public static string Compact(this string text, int maxLength)
		{
			if (text == null || text.Length <= maxLength)
			{
				return text;
			}

			Strings.StringCompactLibrary.AbbreviateWords(text, out var compacted, Strings.AbbreviationInvariantCaseEquivalent.None);
			if (compacted.Length > maxLength)
			{
				compacted = Strings.StringCompactLibrary.RemoveVowels(compacted);
			}

			while (compacted.Length > maxLength)
			{
				compacted = Strings.StringCompactLibrary.TruncateStringAndAppendEllipsis(compacted);
			}

			return compacted;
		}
	}
}
