/*
 * Wraps a managed string as a Core Foundation string handle for native calls; null becomes a zero
 * pointer.
 */
using System;

namespace PRIRORA.MacVirtualMidi.CoreFoundation
{
    public static class CoreFoundationUtils
    {
        internal static IntPtr ToCfStringRef(string s)
        {
            if (s == null)
                return IntPtr.Zero;

            // Passes a zero allocator and the string's UTF-16 length, and the caller owns the
            // returned reference.
            return NativeMethods.CFStringCreateWithCharacters(IntPtr.Zero, s, s.Length);
        }
    }
}
