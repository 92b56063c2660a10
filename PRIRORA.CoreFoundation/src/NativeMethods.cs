/*
 * Binds three CoreFoundation functions through P/Invoke from a fixed framework path; Utils wraps
 * each one with a zero-pointer check.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.CoreFoundation {
	internal static class NativeMethods {
		const string LibraryName = "/System/Library/Frameworks/CoreFoundation.framework/Resources/BridgeSupport/CoreFoundation.dylib";

		/// <summary>
		/// Unicode marshals the string as UTF-16, so numChars counts UTF-16 code units.
		/// </summary>
		[DllImport (LibraryName, EntryPoint = "CFStringCreateWithCharacters", CharSet = CharSet.Unicode)]
		public static extern IntPtr CFStringCreateWithCharacters (IntPtr alloc, string str, long numChars);

		[DllImport (LibraryName, EntryPoint = "CFDataGetBytePtr")]
		public static extern IntPtr CFDataGetBytePtr (IntPtr theData);

		[DllImport (LibraryName, EntryPoint = "CFRelease")]
		public static extern void CFRelease (IntPtr cf);
	}
}
