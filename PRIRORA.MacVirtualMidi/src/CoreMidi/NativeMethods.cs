/*
 * Declares P/Invoke bindings for CoreMIDI calls that create a MIDI client, create and dispose
 * virtual source and destination endpoints, build and send Universal MIDI Packet event lists, and
 * read or write integer object properties. Most calls bind straight to CoreMIDI through an
 * absolute framework path, while endpoint creation goes through a separate wrapper library. A
 * client from MIDIClientCreate must exist before endpoints are made. Event lists are filled by
 * MIDIEventListInit, then MIDIEventListAdd, before MIDIReceivedEventList sends them from a source.
 * Each int return is an OSStatus, where zero means success.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable SA1310

namespace PRIRORA.MacVirtualMidi.CoreMidi;

internal static class
    NativeMethods
{
    /// <summary>
    /// A bare name resolves beside the program, not against the process working directory, so
    /// the wrapper must sit next to the assembly at run time.
    /// </summary>
    private const string WrapperLibraryName =
        "libCoreMIDIWrapper.1.dylib";
    private const string LibraryName =
        "/System/Library/Frameworks/CoreMIDI.framework/Resources/BridgeSupport/CoreMIDI.dylib";
    /// <summary>
    /// The marshaled function pointer does not keep the delegate alive, so the caller must hold a
    /// reference for as long as the client exists.
    /// </summary>
    internal delegate void MIDINotifyProc(IntPtr message, IntPtr refCon);
    /// <summary>
    /// Values 1 and 2 select the MIDI 1.0 and 2.0 protocols; Unset is only the enum's zero default.
    /// </summary>
    internal enum MIDIProtocolID : int
    {
        Unset = 0,
        kMIDIProtocol_1_0 = 1,
        kMIDIProtocol_2_0 = 2,
    }

    /// <summary>
    /// The property functions take a CFStringRef, so this managed name must be converted to a
    /// CFString before it is passed.
    /// </summary>
    internal const string kMIDIPropertyUniqueIDName = "uniqueID";
    [
        DllImport(LibraryName, EntryPoint = "MIDIClientCreate")]
    internal static extern int
        MIDIClientCreate(
            IntPtr name, // CFStringRef
            MIDINotifyProc notifyProc, // MIDINotifyProc
            IntPtr notifyRefCon, // void*
            out IntPtr outClient);

    [
        DllImport(LibraryName, EntryPoint = "MIDIClientDispose")]
    internal static extern int
        MIDIClientDispose(
            IntPtr client);

    internal delegate void MIDIReceiveBlock(
        IntPtr evtlist,
        IntPtr srcConnRefCon
    );

    /// <summary>
    /// No EntryPoint is given, so the method name must match the symbol the wrapper exports.
    /// </summary>
    [
        DllImport(WrapperLibraryName, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int
        MIDISourceCreateWithProtocolWrapper(
            IntPtr client, // MIDIClientRef
            IntPtr name, // CFStringRef
            MIDIProtocolID protocol, // MIDIProtocolID
            out IntPtr outSrc); // MIDIEndpointRef*

    /// <summary>
    /// The receive delegate must stay referenced for as long as the destination lives, or the
    /// callback may be collected.
    /// </summary>
    [
        DllImport(WrapperLibraryName, CallingConvention = CallingConvention.Cdecl)]
    internal static extern int
        MIDIDestinationCreateWithProtocolWrapper(
            IntPtr client, // MIDIClientRef
            IntPtr name, // CFStringRef
            MIDIProtocolID protocol, // MIDIProtocolID
            out IntPtr outDest, // MIDIEndpointRef*
            MIDIReceiveBlock readBlock);

    [
        DllImport(LibraryName, EntryPoint = "MIDIEndpointDispose")]
    internal static extern int
        MIDIEndpointDispose(
            IntPtr endpt);
    [
        DllImport(LibraryName, EntryPoint = "MIDIEventListInit")]
    internal static extern IntPtr
        MIDIEventListInit( // MIDIEventPacket*
            IntPtr evtlist, // MIDIEventList*
            MIDIProtocolID protocol); // MIDIProtocolID

    /// <summary>
    /// listSize is the total byte size of the buffer at evtlist; the call returns the packet to
    /// pass as curPacket next time, or null when no room is left.
    /// </summary>
    [
        DllImport(LibraryName, EntryPoint = "MIDIEventListAdd")]
    internal static extern IntPtr
        MIDIEventListAdd( // MIDIEventPacket*
            IntPtr evtlist, // MIDIEventList*
            ulong listSize, // ByteCount
            IntPtr curPacket, // MIDIEventPacket*
            ulong time, // MIDITimeStamp
            ulong wordCount, // ByteCount
            IntPtr words); // const UInt32 []

    [
        DllImport(LibraryName, EntryPoint = "MIDIEventPacketNext")]
    internal static extern IntPtr
        MIDIEventPacketNext( // MIDIEventPacket*
            IntPtr pkt); // MIDIEventPacket*

    /// <summary>
    /// Sends the filled list as if it came from the source endpoint.
    /// </summary>
    [
        DllImport(LibraryName, EntryPoint = "MIDIReceivedEventList")]
    internal static extern int
        MIDIReceivedEventList( // OSStatus
            IntPtr src, // MIDIEndpointRef
            IntPtr evtlist); // MIDIEventList *

    [
        DllImport(LibraryName, EntryPoint = "MIDIObjectSetIntegerProperty")]
    internal static extern int
        MIDIObjectSetIntegerProperty( // OSStatus
            IntPtr obj, // MIDIObjectRef
            IntPtr propertyID, // CFStringRef
            int value);

    [
        DllImport(LibraryName, EntryPoint = "MIDIObjectGetIntegerProperty")]
    internal static extern int
        MIDIObjectGetIntegerProperty( // OSStatus
            IntPtr obj, // MIDIObjectRef
            IntPtr propertyID, // CFStringRef
            out int outValue);
}
