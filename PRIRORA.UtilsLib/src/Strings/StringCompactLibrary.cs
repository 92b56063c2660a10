using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PRIRORA.UtilsLib.Strings
{
	// -----------------------------------------------------------------------
	// In this library we need to be able to deal with situations where strings must be made compact.
	// Usually this is due to limited display space in which to fit the strings.
	// -----------------------------------------------------------------------
	public static class StringCompactLibrary
	{
		//----------------------------------------------------------
		// Regex helper strings
		//----------------------------------------------------------
		// RegEx to remove vowels that come after a letter. In other words, "PORT" would become "PRT" after being run through this Regex, but "Oscar" would become "Oscr".
		private const string VowelsAfterAnotherLetter = "(?<=[A-Za-z])[AEIOUaeiou]";

		// Character to show that a String has been truncated in some way.
		private const char TerminatingChar = '…'; // '…' = Horizontal ellipsis, 8230 in decimal

		//----------------------------------------------------------
		// String Abbreviation Helper Library
		//----------------------------------------------------------
		/// <summary>
		/// AbbreviateWords - Apply a dictionary of abbreviations and try to find if any words need abbreviations.
		/// displayString            - The string to be abbreviated.
		/// invariantCaseEquivalent  - Abbreviations will be returned in this case. Lower, upper, pascal or unchanged.
		/// abbreviateFirstMatchOnly - Only abbreviate the first dictionary entry that matches
		/// abbreviation             - If a match was found, the abbreviated string will be placed in this string. If no match is made, the method returns the original string as abbreviation.
		/// Returns false if no match is found.
		/// </summary>
		public static bool AbbreviateWords(string displayString, out string abbreviation, AbbreviationInvariantCaseEquivalent invariantCaseEquivalent = AbbreviationInvariantCaseEquivalent.UpperInvariant, bool abbreviateFirstMatchOnly = false)
		{
			//Ensure string abbreviation is always set.
			abbreviation = string.Empty;
			// Each dictionary key is used as a regex pattern against the whole string, not just
			// whole words.
			var isMatchFound = false;

			// Replacements are made on this copy, while matching is still tested against the
			// original displayString.
			var abbreviationString = displayString.Clone().ToString();

			// Entries are applied in dictionary order. "auxiliaries" is listed before "auxiliary"
			// so the longer word is replaced first; otherwise it would become "auxiliaries" →
			// "auxiliaries" turned into "auxiliaries" with only its prefix abbreviated, leaving
			// "auxiliaries" as "auxiliaries"-derived "auxiliaries" fragments.
			foreach (var keyValuePair in s_dictionary)
			{
				// Use case insensitive search for the word. Case is irrelevant. "Master", "MASTER", and "master" will all get matched.
				if (Regex.IsMatch(displayString, keyValuePair.Key, RegexOptions.IgnoreCase))
				{
					// Switch on desired abbreviation case to provide. 
					string abbreviationCandidate = string.Empty;
					switch (invariantCaseEquivalent)
					{
						case AbbreviationInvariantCaseEquivalent.UpperInvariant:
							abbreviationCandidate = keyValuePair.Value.ToUpperInvariant();
							break;
						case AbbreviationInvariantCaseEquivalent.LowerInvariant:
							abbreviationCandidate = keyValuePair.Value.ToLowerInvariant();
							break;
						case AbbreviationInvariantCaseEquivalent.PascalInvariant:
							abbreviationCandidate = keyValuePair.Value.FirstToUpper();
							break;
						case AbbreviationInvariantCaseEquivalent.None:
							abbreviationCandidate = keyValuePair.Value;
							break;
						default:
							// An unknown case value makes the method return false, with
							// abbreviation still empty rather than the original string.
							return false;
					}

					// A match was made, need to return true.
					isMatchFound = true;

					// We can then replace all instances of the word with the abbreviated form using a case insensitive string replace.
					abbreviationString = Regex.Replace(abbreviationString, keyValuePair.Key, abbreviationCandidate, RegexOptions.IgnoreCase);

					// With this flag set, the first entry that matches is the only one applied.
					if (abbreviateFirstMatchOnly)
						break;
				}
			}

			// The result will be in the out parameter.
			// Either we returned on false earlier or we have a candidate string to be returned.
			// Return it as abbreviated.
			abbreviation = isMatchFound ? abbreviationString : displayString;
			return isMatchFound;
		}

		/// <summary>
		/// RemoveVowelsAndTruncate
		/// Once all common words are abbreviated, we want to make the string shorter yet.
		/// Remove "aeiou" sounds and truncate string.
		/// </summary>
		/// <param name="displayString">The window title that needs abbreviation. Common words should already be abbreviated.</param>
		/// <param name="truncateString">Potentially truncate to make fit in control.</param>
		/// <param name="appendEllipsisWhenTruncating">If the string gets truncated, add an ellipsis to show it.</param>
		/// <returns>The updated window title string</returns>
		public static string RemoveVowelsAndTruncate(string displayString, bool truncateString = true, bool appendEllipsisWhenTruncating = true)
		{
			// Remove the vowels.
			var displayStringCleaned = RemoveVowels(displayString);

			// Truncation always removes at least one character, so callers repeat it until the
			// text fits.
			if (truncateString)
				displayStringCleaned = TruncateStringAndAppendEllipsis(displayStringCleaned, appendEllipsisWhenTruncating);

			return displayStringCleaned;
		}

		/// <summary>
		/// RemoveVowels
		/// Once all common words are abbreviated, we want to make the string shorter yet.
		/// Remove "aeiou" sounds that follow another letter.
		/// </summary>
		/// <param name="displayString">The window title that needs abbreviation. Common words should already be abbreviated.</param>
		/// <returns>The updated window title string</returns>
		public static string RemoveVowels(string displayString)
		{
			// Remove the vowels.
			return Regex.Replace(displayString, VowelsAfterAnotherLetter, "");
		}

		/// <summary>
		/// TruncateStringAndAppendEllipsis
		/// Shorten the string by one character, optionally ending it with an ellipsis.
		/// </summary>
		/// <param name="displayString">The window title that needs abbreviation. Common words should already be abbreviated.</param>
		/// <param name="appendEllipsisWhenTruncating">If the string gets shortened from it's original length, add an ellipsis to show it.</param>
		/// <returns>The updated window title string</returns>
		public static string TruncateStringAndAppendEllipsis(string displayString, bool appendEllipsisWhenTruncating = true)
		{
			// An empty string throws at Last(). Repeated calls keep a single trailing ellipsis.
			// Example: "Mast…" becomes "Mas…".
			var truncatedString = displayString;
			if (appendEllipsisWhenTruncating)
			{
				// if the string is truncated, then we should chop a char off the end and replace it with an ellipsis (if we already have an ellipsis just remove it)
				truncatedString = displayString.Truncate(displayString.Length - (displayString.Last() != TerminatingChar ? 1 : 2)) + TerminatingChar;
			}
			else
				truncatedString = displayString.Truncate(displayString.Length - 1);

			return truncatedString;
		}

		private static readonly Dictionary<String, String> s_dictionary = new Dictionary<String, String>
		{
			{"auxiliaries", "auxes"},
			{"auxiliary", "aux"},
			{"blacklight", "bl"},
			{"channel", "chan"},
			{"compressor", "comp"},
			{"divergence", "div"},
			{"expander", "exp"},
			{"filter", "filt"},
			{"frequency", "freq"},
			{"high pass", "hp"},
			{"low pass", "lp"},
			{"master", "mast"},
			{"mute group", "mg"},
			{"output", "out"},
			{"polarity", "pol"},
			{"record", "rec"},
			{"release", "rel"},
			{"return", "ret"},
			{"sample", "samp"},
			{"stereo", "st"},
			{"talkback", "tb"},
			{"width", "wid"}
		};
	}
}
