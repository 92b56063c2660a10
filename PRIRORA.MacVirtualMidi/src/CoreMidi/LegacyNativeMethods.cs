using System;
using System.Runtime.InteropServices;
using PRIRORA.CoreFoundation;

namespace PRIRORA.MacVirtualMidi.CoreMidi
{
    /// <summary>
    /// P/Invoke bindings for the packet-list CoreMIDI API, called only on the non-UMP paths. The
    /// read proc passed to MIDIDestinationCreate must stay reachable for as long as the destination
    /// exists.
    /// </summary>
    internal static class LegacyNativeMethods
    {
        /// <summary>
        /// Loaded by absolute framework path, so these bindings resolve only on macOS.
        /// </summary>
        private const string LibraryName =
            "/System/Library/Frameworks/CoreMIDI.framework/Resources/BridgeSupport/CoreMIDI.dylib";

        // https://developer.apple.com/documentation/coremidi/1495169-midireadproc?language=objc
        internal delegate void MIDIReadProc(
            IntPtr pktlist, IntPtr readProcRefCon, IntPtr srcConnRefCon);
        
        // https://developer.apple.com/documentation/coremidi/1495270-midipacketlistinit?language=objc
        [DllImport(LibraryName, EntryPoint = "MIDIPacketListInit")]
        internal static extern IntPtr MIDIPacketListInit(IntPtr pktlist);
        
        // https://developer.apple.com/documentation/coremidi/1495082-midipacketlistadd?language=objc
        [DllImport(LibraryName, EntryPoint = "MIDIPacketListAdd")]
        internal static extern IntPtr MIDIPacketListAdd(
            IntPtr pktlist, ulong listSize,
            IntPtr curPacket, ulong time, UInt64 nData, IntPtr data);

        // https://developer.apple.com/documentation/coremidi/1495341-midipacketnext
        // NOTE: It is now obsolete, but it's not been removed.
        [DllImport(LibraryName, EntryPoint = "MIDIPacketNext")]
        internal static extern IntPtr MIDIPacketNext(IntPtr pkt);

        // https://developer.apple.com/documentation/coremidi/1495276-midireceived?language=objc
        // WARNING: this call is not thread-safe and has been observed to crash when called concurrently
        // by different threads. Start and stop of consumer threads must be protected by (say) a mutex.
        [DllImport(LibraryName, EntryPoint = "MIDIReceived")]
        internal static extern int MIDIReceived(IntPtr src, IntPtr pktlist);
        
        // https://developer.apple.com/documentation/coremidi/1495350-mididestinationcreate?language=objc
        [DllImport(LibraryName, EntryPoint = "MIDIDestinationCreate")]
        internal static extern int MIDIDestinationCreate(
            IntPtr client, IntPtr name,
            MIDIReadProc readProc, IntPtr refCon,
            out IntPtr outDest);

        // https://developer.apple.com/documentation/coremidi/1495212-midisourcecreate?language=objc
        [DllImport(LibraryName, EntryPoint = "MIDISourceCreate")]
        internal static extern int MIDISourceCreate(IntPtr client, IntPtr name, out IntPtr outSrc);
    }
}
