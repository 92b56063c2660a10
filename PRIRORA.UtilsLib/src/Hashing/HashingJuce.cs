namespace PRIRORA.UtilsLib.Hashing
{
	/// <summary>
	/// The 64-bit string hash that JUCE's String::hashCode64 gives, so that C++ peers using JUCE
	/// compute the same ids: over the string's Unicode code points, hash = hash * 101 + c, wrapping.
	/// A null string hashes as an empty one, to 0.
	/// </summary>
	public static class HashingJuce
	{
		public static long GetJuceHash(this string text)
		{
			ulong hash = 0;

			if (text != null)
			{
				for (var i = 0; i < text.Length; ++i)
				{
					var codePoint = char.IsSurrogatePair(text, i) ? char.ConvertToUtf32(text[i], text[++i]) : text[i];
					hash = unchecked(hash * 101 + (ulong)codePoint);
				}
			}

			return unchecked((long)hash);
		}
	}
}
