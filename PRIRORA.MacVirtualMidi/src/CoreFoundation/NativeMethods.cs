/*
 * Declares P/Invoke bindings into Core Foundation for creating strings and releasing the objects
 * they return.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.MacVirtualMidi.CoreFoundation
{
    internal static class NativeMethods
    {
        private const string LibraryName = "/System/Library/Frameworks/CoreFoundation.framework/Resources/BridgeSupport/CoreFoundation.dylib";
    
        /// <summary>
        /// Releases a Core Foundation object.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "CFRelease")]
        internal static extern void CFRelease(IntPtr cf);

        /// <summary>
        /// CharSet.Unicode marshals the string as UTF-16 to match CFString's UniChar buffer, so
        /// numChars counts UTF-16 code units and not bytes.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "CFStringCreateWithCharacters", CharSet = CharSet.Unicode)]
        internal static extern IntPtr CFStringCreateWithCharacters(IntPtr alloc, string str, long numChars);

    }
}
