/*
 * Guards the native calls: a null string or zero handle yields IntPtr.Zero or a no-op without
 * reaching native code.
 */
using System;

namespace PRIRORA.CoreFoundation {
	public static class Utils {
		public static IntPtr ToStringRef (string? s)
		{
			if (s == null)
				return IntPtr.Zero;

			// A zero allocator selects the default one.
			return NativeMethods.CFStringCreateWithCharacters (IntPtr.Zero, s, s.Length);
		}

		public static IntPtr DataGetBytePtr (IntPtr theData)
		{
			if (theData == IntPtr.Zero)
				return IntPtr.Zero;
			return NativeMethods.CFDataGetBytePtr (theData);
		}

		public static void Release (IntPtr cf)
		{
			if (cf == IntPtr.Zero)
				return;

			NativeMethods.CFRelease (cf);
		}
	}
}
