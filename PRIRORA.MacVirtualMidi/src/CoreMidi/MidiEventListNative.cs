using System;
using System.Runtime.InteropServices;
using PRIRORA.UtilsLib;

namespace PRIRORA.MacVirtualMidi.CoreMidi
{
    /// <summary>
    /// MIDI2 UMP Packet object used for inbound (e.g. NativeMethods.MIDIReceiveBlock) delegate call.
    /// </summary>
    /// <remarks>
    /// Conforms to <see langword="UMPPacket"/> struct define in MIDIMessages.h.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MidiEventPacketNative
    {
        public ulong TimeStamp;
        public uint WordCount;
        /// <summary>
        /// In native memory the words follow inline, so this field holds bits of the first word;
        /// the receive code replaces it with the address.
        /// </summary>
        public nint Words;
    }
    
    /// <summary>
    /// MIDI2 UMP Event object used for inbound (e.g. NativeMethods.MIDIReceiveBlock) delegate call.
    /// </summary>
    /// <remarks>
    /// Conforms to <see langword="UMPEventList"/> struct define in MIDIMessages.h.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MidiEventListNative
    {
        public NativeMethods.MIDIProtocolID Protocol;
        public uint NumPackets;
        /// <summary>
        /// The first packet begins inline here, at offset 8 (4 for the protocol plus 4 for the
        /// count); this field is not a pointer.
        /// </summary>
        public nint FirstPacket;
    }
}
