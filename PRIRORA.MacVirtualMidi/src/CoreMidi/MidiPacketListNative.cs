using System;
using System.Runtime.InteropServices;
using PRIRORA.UtilsLib;

namespace PRIRORA.MacVirtualMidi.CoreMidi
{
    /// <summary>
    /// MIDI 1 Packet List object used for inbound (e.g. <see cref="LegacyNativeMethods.MIDIReadProc"/> call) call.
    /// </summary>
    /// <remarks>
    /// Conforms to <see langword="MIDIPacketList"/> struct define in MIDIServices.h.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MidiPacketListNative
    {
        public uint NumPackets;
        /// <summary>
        /// The first packet starts inline right after NumPackets, at offset 4; this field is not a
        /// pointer.
        /// </summary>
        public nint FirstPacket;
    }
    
    /// <summary>
    /// MIDI 1 Packet object used for inbound (e.g. <see cref="LegacyNativeMethods.MIDIReadProc"/> delegate call) call.
    /// </summary>
    /// <remarks>
    /// Conforms to <see langword="MIDIPacket"/> struct define in MIDIServices.h.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MidiPacketNative
    {
        public ulong TimeStamp;
        public ushort Length;
        /// <summary>
        /// The data bytes start inline at offset 10, and MidiReadProc overwrites this field with
        /// that address. Marshal.SizeOf of this struct is the per-packet header size used when
        /// sizing sends.
        /// </summary>
        public nint Data;
    }
}
