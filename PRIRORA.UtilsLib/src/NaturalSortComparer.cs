/*
 * Walks both strings side by side, comparing digit runs by numeric value and other characters one
 * at a time, ignoring case; Compare treats null as empty and negates the result for the descending
 * instance.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
	/// <summary>
	/// Orders strings with their runs of digits compared as numbers: "Port2" before "Port10".
	/// </summary>
	public class NaturalSortComparer : IComparer<string>
	{
		public static NaturalSortComparer Ascending { get; } = new NaturalSortComparer(false);
		public static NaturalSortComparer Descending { get; } = new NaturalSortComparer(true);

		private readonly bool m_descending;

		private NaturalSortComparer(bool descending)
		{
			m_descending = descending;
		}

		public int Compare(string x, string y)
		{
			int result = CompareAscending(x ?? string.Empty, y ?? string.Empty);
			return m_descending ? -result : result;
		}

		private static int CompareAscending(string x, string y)
		{
			int i = 0, j = 0;
			while (i < x.Length && j < y.Length)
			{
				if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
				{
					int startI = i, startJ = j;
					while (i < x.Length && char.IsDigit(x[i])) i++;
					while (j < y.Length && char.IsDigit(y[j])) j++;
					// Leading zeros are dropped, so "007" and "7" tie and the scan goes on;
					// without them a longer run is a larger number, so "10" beats "9" by length
					// without parsing or overflow.
					string numberX = x.Substring(startI, i - startI).TrimStart('0');
					string numberY = y.Substring(startJ, j - startJ).TrimStart('0');
					int byLength = numberX.Length.CompareTo(numberY.Length);
					if (byLength != 0) return byLength;
					int byDigits = string.CompareOrdinal(numberX, numberY);
					if (byDigits != 0) return byDigits;
				}
				else
				{
					// Single characters compare ordinally after case folding, so "a" and "A" tie
					// and later characters decide.
					int byChar = string.Compare(x, i, y, j, 1, StringComparison.OrdinalIgnoreCase);
					if (byChar != 0) return byChar;
					i++;
					j++;
				}
			}

			// One string is used up, and the one with characters left sorts later: "Port" comes
			// before "Port2".
			return (x.Length - i).CompareTo(y.Length - j);
		}
	}
}
