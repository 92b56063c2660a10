/*
 * Turns a signed byte count into a short size string in 1024-based units, from plain bytes up to
 * exabytes, with any minus sign kept in front.
 */
using System;
using System.Globalization;

namespace PRIRORA.UtilsLib.Strings
{
	public static class MemoryStrings
	{
		public static string GetSizeReadable(long bytes)
		{
			string sign = bytes < 0 ? "-" : "";
			long absolute = bytes < 0 ? -bytes : bytes;
			double readable;
			string suffix;
			if (absolute >= 0x1000000000000000) // Exabyte
			{
				suffix = "EB";
				readable = (absolute >> 50);
			}
			else if (absolute >= 0x4000000000000) // Petabyte
			{
				suffix = "PB";
				readable = (absolute >> 40);
			}
			else if (absolute >= 0x10000000000) // Terabyte
			{
				suffix = "TB";
				readable = (absolute >> 30);
			}
			else if (absolute >= 0x40000000) // Gigabyte
			{
				suffix = "GB";
				readable = (absolute >> 20);
			}
			else if (absolute >= 0x100000) // Megabyte
			{
				suffix = "MB";
				readable = (absolute >> 10);
			}
			else if (absolute >= 0x400) // Kilobyte
			{
				suffix = "KB";
				readable = absolute;
			}
			else
			{
				// The sign becomes a literal part of the custom format, so -5 gives "-5 B".
				return absolute.ToString(sign + "0 B", CultureInfo.InvariantCulture); // Byte
			}
			// Each branch shifts ten bits less than its unit, so this division supplies the last
			// factor and keeps a fraction: 1536 takes the KB branch, and 1536 / 1024 = 1.5 gives
			// "1.5KB".
			readable /= 1024; // Divide by 1024 to get fractional value

			return sign + readable.ToString("0.###", CultureInfo.InvariantCulture) + suffix;
		}
	}
}
