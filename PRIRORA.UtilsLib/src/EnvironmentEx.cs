using System;

namespace PRIRORA.UtilsLib
{
	public static class EnvironmentEx
	{
		/// <summary>
		/// Milliseconds since the system started, as an unsigned 64-bit count that doesn't wrap.
		/// </summary>
		public static ulong TickCount64 => (ulong)Environment.TickCount64;
	}
}
