/*
 * Wraps one Core MIDI client with a virtual source and a virtual destination endpoint, all created
 * in the constructor under the given name, so other MIDI clients can send to it and read from it.
 * Packets passed to Send are packed into a native list in unmanaged memory and published through
 * the source. Data other clients send to the destination arrives on a native callback, is copied
 * into managed MidiPacket objects and is raised as the MessageReceived event. A static flag, fixed
 * once per process from the MidiUtils protocol version, picks either the legacy packet-list calls
 * or the UMP event-list calls for endpoint creation, sending and receiving alike. Endpoint unique
 * IDs are cached, can be reassigned, and Dispose releases the native objects once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using PRIRORA.CoreFoundation;
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.MidiV2;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MacVirtualMidi.CoreMidi
{
    // Inside PRIRORA, a bare Utils would bind to the namespace PRIRORA.Utils.
    using Utils = PRIRORA.CoreFoundation.Utils;

    /// <summary>
    /// Status codes returned by the Core MIDI calls below. Each native int result is cast straight
    /// to this enum, so a code not listed here shows up as its bare number in messages built with
    /// ToString.
    /// </summary>
    public enum CoreMidiError
    {
        /// <summary>
        /// Only Ok counts as success; every status check in this class compares against it.
        /// </summary>
        Ok = 0,
        // General.
        InvalidParam = -50,
        // Client errors.
        InvalidClient = -10830,
        InvalidPort = -10831,
        WrongEndpointType = -10832,
        NoConnection = -10833,
        // Object properties errors.
        UnknownEndpoint = -10834,
        UnknownProperty = -10835,
        WrongPropertyType = -10836,
        // Service errors.
        NoCurrentSetup = -10837,
        MessageSendErr = -10838,
        ServerStartErr = -10839,
        SetupFormatErr = -10840,
        WrongThread = -10841,
        ObjectNotFound = -10842,
        IDNotUnique = -10843,
        NotPermitted = -10844,
    }
    
    public class CoreMidiVirtualEndpointPair: IDisposable
    {
        /// <summary>
        /// Shared by all instances. Unique-ID failures, receive parsing problems and disposal
        /// errors are reported here rather than thrown.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new(nameof(CoreMidiVirtualEndpointPair), SourceLevels.Information);
        
        // NOTE: lifted from https://developer.apple.com/documentation/coremidi/midi_services#:~:text=kMIDITimeStampsNow
        public static readonly ulong MidiTimestampNow = 0;

        /// <summary>
        /// Upper bound, in bytes, on the native list buffer that SendMidi and SendMidiAsUmp
        /// allocate. A batch whose summed header-plus-data size exceeds it is rejected with an
        /// exception before anything is allocated.
        /// </summary>
        public static readonly int MaxMidiPacketListSize = 65536;
        
        /// <summary>
        /// Set in the static constructor and shared by every instance. True selects the UMP
        /// event-list calls for creation, sending and receiving; false selects the legacy
        /// packet-list calls.
        /// </summary>
        private static readonly bool s_usingUmpMidiPackets;

        /// <summary>
        /// Per-instance lock taken by both send paths, so only one thread at a time builds and
        /// publishes a native list through this source.
        /// </summary>
        private readonly Object m_sendLock;
        
        private readonly string m_name;
        
        /// <summary>
        /// Native references set once in the constructor and released in Dispose(bool). The source
        /// and destination are both created against this client.
        /// </summary>
        private readonly IntPtr m_clientRef;
        private readonly IntPtr m_sourceRef;
        private readonly IntPtr m_destinationRef;
        
        /// <summary>
        /// Cached IDs returned by SourceUniqueId and DestinationUniqueId. They are read from Core
        /// MIDI at construction and overwritten on every set attempt, becoming 0 when a set fails.
        /// </summary>
        private int m_sourceRefCurrentUniqueId;
        private int m_destRefCurrentUniqueId;
        
        // Pre-MIDI 2.0 receive mechanism.
        private readonly LegacyNativeMethods.MIDIReadProc m_readProcDelegate;
        
        // MIDI 2.0 receive mechanism.
        private readonly NativeMethods.MIDIReceiveBlock m_receiveBlockDelegate; 
        /// <summary>
        /// Created only on the UMP path, where MidiReceiveBlock uses it to turn raw UMP words into
        /// MidiPackets; it is null on the legacy path.
        /// </summary>
        private readonly UmpMessageTranslator m_umpMessageTranslator;

        /// <summary>
        /// Guards Dispose(bool) so the native objects are released at most once, whether by Dispose
        /// or by the finalizer.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Reads MidiUtils.MidiVersion only here, so the protocol choice holds for every instance
        /// for the whole process.
        /// </summary>
        static CoreMidiVirtualEndpointPair()
        {
            s_usingUmpMidiPackets = MidiUtilsLib.MidiUtils.MidiVersion == MidiUtilsLib.MidiUtils.MidiProtocolVersion.MidiProtocol2;
        }

        public CoreMidiVirtualEndpointPair(string name)
        {
            m_disposed = false;
            
            m_sendLock = new object();
            
            m_name = name;

            // Storing the callback in a field keeps the delegate referenced for the object's
            // lifetime. This keeps the marshalled function pointer handed to Core MIDI in
            // CreateVirtualDestination valid.
            if (s_usingUmpMidiPackets)
            {
                m_receiveBlockDelegate = MidiReceiveBlock;
                m_umpMessageTranslator = new UmpMessageTranslator();
            }
            else
            {
                m_readProcDelegate = MidiReadProc;
            }

            // The client must exist first, because CreateVirtualSource and
            // CreateVirtualDestination both pass m_clientRef.
            m_clientRef = CreateMidiClient(m_name, out CoreMidiError statusCode);
            if (!statusCode.Equals(CoreMidiError.Ok))
            {
                throw new CoreMidiException(
                    $"Failed to create MIDI client for {m_name}: {statusCode.ToString()}");
            }

            // Endpoint names are the pair name plus a suffix; for example, a pair named "Synth"
            // yields "Synth Source" and "Synth Destination".
            m_sourceRef = CreateVirtualSource($"{m_name} Source", out statusCode);
            if (!statusCode.Equals(CoreMidiError.Ok))
            {
                throw new CoreMidiException(
                    $"Could not create MIDI source endpoint for {m_name}: {statusCode.ToString()}");
            }

            m_destinationRef = CreateVirtualDestination($"{m_name} Destination", out statusCode);
            if (!statusCode.Equals(CoreMidiError.Ok))
            {
                throw new CoreMidiException(
                    $"Could not create MIDI destination endpoint for {m_name}: {statusCode.ToString()}");
            }
            
            // Return values are ignored here; on failure GetEndpointUniqueId logs the error and
            // leaves the cached ID at 0.
            GetEndpointUniqueId(m_sourceRef, out m_sourceRefCurrentUniqueId);
            GetEndpointUniqueId(m_destinationRef, out m_destRefCurrentUniqueId);
        }

        public int SourceUniqueId => m_sourceRefCurrentUniqueId;

        public int DestinationUniqueId => m_destRefCurrentUniqueId;

        /// <summary>
        /// Raised from the native receive callbacks, so handlers run on the thread Core MIDI
        /// delivers on, not on a thread of the caller's choosing.
        /// </summary>
        public event EventHandler<MidiPacketsEventArgs> MessageReceived;

        private void OnMessageReceived(MidiPacketsEventArgs e)
        {
            MessageReceived?.Invoke(this, e);
        }

        private void OnNotify(IntPtr message, IntPtr refCon)
        {
        }

        /// <summary>
        /// Creates the client with no notification callback (null proc, zero refCon). The returned
        /// reference is only meaningful when statusCode is Ok.
        /// </summary>
        private IntPtr CreateMidiClient(string name, out CoreMidiError statusCode)
        {
            statusCode = (CoreMidiError) NativeMethods.MIDIClientCreate(
                Utils.ToStringRef(name), null, IntPtr.Zero,
                out IntPtr client);
            return client;
        }
        
        /// <summary>
        /// On the UMP path the name is passed as a heap-allocated ANSI C string that is freed right
        /// after the call. The legacy path passes a CFString from Utils.ToStringRef instead.
        /// </summary>
        private IntPtr CreateVirtualSource(string name, out CoreMidiError statusCode)
        {
            if (s_usingUmpMidiPackets)
            {
                IntPtr nameStringRef = Marshal.StringToHGlobalAnsi(name);
                
                // Declares the source as carrying MIDI 1.0 protocol UMP, the same protocol
                // SendMidiAsUmp initialises its event lists with.
                statusCode = (CoreMidiError)NativeMethods.MIDISourceCreateWithProtocolWrapper(
                    m_clientRef,
                    nameStringRef,
                    NativeMethods.MIDIProtocolID.kMIDIProtocol_1_0,
                    out nint source);
                
                Marshal.FreeHGlobal(nameStringRef);
                return source;
            }

            statusCode = (CoreMidiError) LegacyNativeMethods.MIDISourceCreate(
                m_clientRef, Utils.ToStringRef(name), out nint sourceLegacy);

            return sourceLegacy;
        }

        /// <summary>
        /// Registers the receive callback chosen in the constructor: m_receiveBlockDelegate on the
        /// UMP path, or m_readProcDelegate with a zero refCon on the legacy path. Data sent to this
        /// destination then flows into MidiReceiveBlock or MidiReadProc.
        /// </summary>
        private IntPtr CreateVirtualDestination(string name, out CoreMidiError statusCode)
        {
            if (s_usingUmpMidiPackets)
            {
                IntPtr nameStringRef = Marshal.StringToHGlobalAnsi(name);
                
                statusCode = (CoreMidiError) NativeMethods.MIDIDestinationCreateWithProtocolWrapper(
                    m_clientRef,
                    nameStringRef,
                    NativeMethods.MIDIProtocolID.kMIDIProtocol_1_0,
                    out nint destination,
                    m_receiveBlockDelegate);
                
                Marshal.FreeHGlobal(nameStringRef);
                return destination;
            }
            
            statusCode = (CoreMidiError) LegacyNativeMethods.MIDIDestinationCreate(
                m_clientRef, Utils.ToStringRef(name), m_readProcDelegate, IntPtr.Zero,
                out IntPtr destinationLegacy);
            
            return destinationLegacy;
        }

        /// <summary>
        /// Returns whether the set succeeded. On any failure, including a zero ID, the cached value
        /// behind SourceUniqueId becomes 0; a refused request for 0 and a rejected 1234 both leave
        /// SourceUniqueId at 0.
        /// </summary>
        public bool SetSourceEndpointUniqueId(int uniqueId)
        {
            bool isOk = SetEndpointUniqueId(m_sourceRef, uniqueId);
            m_sourceRefCurrentUniqueId = isOk ? uniqueId : 0;
            
            return isOk;
        }
        
        /// <summary>
        /// Same rule as SetSourceEndpointUniqueId, applied to the destination endpoint and
        /// DestinationUniqueId.
        /// </summary>
        public bool SetDestinationEndpointUniqueId(int uniqueId)
        {
            bool isOk = SetEndpointUniqueId(m_destinationRef, uniqueId);
            m_destRefCurrentUniqueId = isOk ? uniqueId : 0;
            
            return isOk;
        }

        /// <summary>
        /// Checks run in order: a zero endpoint reference is traced as an error and a zero ID as a
        /// warning. Only after both pass is the endpoint's "uniqueID" integer property written.
        /// Every failure returns false without throwing.
        /// </summary>
        private bool SetEndpointUniqueId(IntPtr endpointRef, int uniqueId)
        {
            if (endpointRef == IntPtr.Zero)
            {
                s_trace.TraceEvent(
                    TraceEventType.Error, 0,
                    "SetEndpointUniqueId failed, no valid endpoint available.");
                return false;
            }
            
            if (uniqueId == 0)
            {
                s_trace.TraceEvent(
                    TraceEventType.Warning, 0,
                    "SetEndpointUniqueId refusing to set a zero ID.");
                return false;
            }

            CoreMidiError statusCode = (CoreMidiError)NativeMethods.MIDIObjectSetIntegerProperty(
                endpointRef,
                Utils.ToStringRef("uniqueID"),
                uniqueId);

            bool isOk = statusCode == CoreMidiError.Ok;
            if (!isOk)
            {
                s_trace.TraceEvent(
                    TraceEventType.Error, 0,
                    $"SetEndpointUniqueId failed, error code {statusCode}");
            }

            return isOk;
        }

        /// <summary>
        /// Reads the endpoint's "uniqueID" property. On a non-Ok status the out value is forced to
        /// 0, so callers never keep whatever the native call left there.
        /// </summary>
        private bool GetEndpointUniqueId(IntPtr endpointRef, out int uniqueId)
        {
            CoreMidiError statusCode = (CoreMidiError)NativeMethods.MIDIObjectGetIntegerProperty(
                endpointRef,
                Utils.ToStringRef("uniqueID"),
                out uniqueId);

            bool isOk = statusCode == CoreMidiError.Ok;
            if (!isOk)
            {
                s_trace.TraceEvent(
                    TraceEventType.Error, 0,
                    $"GetEndpointUniqueId failed, error code {statusCode}");
                uniqueId = 0;
            }

            return isOk;
        }

        /// <summary>
        /// Wraps the single packet in a one-element array so both overloads share one path.
        /// </summary>
        public void Send(MidiPacket packet)
        {
            Send(new[] { packet });
        }

        /// <summary>
        /// Dispatches on the process-wide protocol flag. Both paths throw CoreMidiException for an
        /// oversize batch or a failing publish status.
        /// </summary>
        public void Send(MidiPacket[] midiPackets)
        {
            if (s_usingUmpMidiPackets)
            {
                SendMidiAsUmp(midiPackets);
                return;
            }
            
            SendMidi(midiPackets);
        }
        
        /// <summary>
        /// Builds a legacy packet list in unmanaged memory and publishes it through the virtual
        /// source with MIDIReceived, which hands it to clients reading from that source.
        /// </summary>
        private void SendMidi(MidiPacket[] midiPackets)
        {
            // This, as far as I can tell, is the ONLY time we'll see threads clashing in Send().
            lock (m_sendLock)
            {
                // Buffer size counts one native header plus the data bytes for each packet. In a
                // 64-bit process the header struct is 24 bytes, so three 3-byte messages need 3 *
                // (24 + 3) = 81 bytes.
                int nativePacketSize = Marshal.SizeOf(typeof(MidiPacketNative));

                int listSize = midiPackets.Select(a => nativePacketSize + a.Length).Sum();

                if (listSize > MaxMidiPacketListSize)
                {
                    throw new CoreMidiException(
                        $"List of MIDI packets to send too large: {listSize} bytes, max {MaxMidiPacketListSize} bytes");
                }

                // Allocate a packet list.
                IntPtr packetListPtr = Marshal.AllocHGlobal(listSize);

                // Package the MIDI messages into the above C packet list construct.
                IntPtr packetPtr = LegacyNativeMethods.MIDIPacketListInit(packetListPtr);
                // Each packet's bytes are copied into a temporary native buffer only for the
                // MIDIPacketListAdd call, then freed. packetPtr takes the returned pointer so the
                // next packet is appended after this one.
                foreach (MidiPacket currentPacket in midiPackets)
                {
                    IntPtr midiData = Marshal.AllocHGlobal(currentPacket.Length);
                    Marshal.Copy(currentPacket.GetBytes(), 0, midiData, currentPacket.Length);

                    packetPtr = LegacyNativeMethods.MIDIPacketListAdd(
                        packetListPtr, (ulong) listSize, packetPtr,
                        currentPacket.TimeStamp, (ulong) currentPacket.Length, midiData);
                    
                    Marshal.FreeHGlobal(midiData);
                }

                // https://developer.apple.com/documentation/coremidi/1495276-midireceived?language=objc
                CoreMidiError statusCode = (CoreMidiError) LegacyNativeMethods.MIDIReceived(m_sourceRef, packetListPtr);

                // The list is freed after MIDIReceived returns but before the status is checked,
                // so a failed publish still releases the buffer.
                Marshal.FreeHGlobal(packetListPtr);

                if (statusCode != CoreMidiError.Ok)
                {
                    throw new CoreMidiException(
                        $"Error sending MIDI packets on {m_name}: {statusCode.ToString()}");
                }
            }
        }
        
        /// <summary>
        /// Same shape as SendMidi, but builds an event list of MIDI 1.0 protocol UMP words and
        /// publishes it with MIDIReceivedEventList. Each MidiPacket here must already hold whole
        /// 32-bit UMP words as bytes.
        /// </summary>
        private void SendMidiAsUmp(MidiPacket[] midiPackets)
        {
            // This, as far as I can tell, is the ONLY time we'll see threads clashing in Send().
            lock (m_sendLock)
            {
                // In a 64-bit process this header struct is 24 bytes, so two 8-byte UMP packets
                // need 2 * (24 + 8) = 64 bytes.
                int nativePacketSize = Marshal.SizeOf(typeof(MidiEventPacketNative));

                int listSize = midiPackets.Select(a => nativePacketSize + a.Length).Sum();

                if (listSize > MaxMidiPacketListSize)
                {
                    throw new CoreMidiException(
                        $"List of MIDI packets to send too large: {listSize} bytes, max {MaxMidiPacketListSize} bytes");
                }

                // Allocate a packet list.
                IntPtr eventListPtr = Marshal.AllocHGlobal(listSize);

                // Package the MIDI messages into the above C packet list construct.
                IntPtr eventPacketPtr = NativeMethods.MIDIEventListInit(
                    eventListPtr, NativeMethods.MIDIProtocolID.kMIDIProtocol_1_0);
                
                foreach (MidiPacket currentPacket in midiPackets)
                {
                    IntPtr midiData = Marshal.AllocHGlobal(currentPacket.Length);
                    Marshal.Copy(currentPacket.GetBytes(), 0, midiData, currentPacket.Length);

                    // NOTE: currentPacket.Length is a count of bytes, but we need words (where
                    // 32 bits [4 bytes] = 1 word).
                    PriroraAssert.Assert(currentPacket.Length % 4 == 0);
                    // For example, a 64-bit UMP message stored as 8 bytes is added with a word
                    // count of 2.
                    int wordCount = currentPacket.Length / 4;
                    
                    eventPacketPtr = NativeMethods.MIDIEventListAdd(
                        eventListPtr, (ulong) listSize, eventPacketPtr,
                        currentPacket.TimeStamp, (ulong) wordCount, midiData);
                    
                    Marshal.FreeHGlobal(midiData);
                }

                CoreMidiError statusCode = 
                    (CoreMidiError) NativeMethods.MIDIReceivedEventList(m_sourceRef, eventListPtr);

                Marshal.FreeHGlobal(eventListPtr);

                if (statusCode != CoreMidiError.Ok)
                {
                    throw new CoreMidiException(
                        $"Error sending MIDI packets on {m_name}: {statusCode.ToString()}");
                }
            }
        }
        
        /// <summary>
        /// Native UMP receive callback. It returns at once when no handler is attached; otherwise
        /// it walks every event packet in the list, converts the words through
        /// m_umpMessageTranslator, and raises MessageReceived once with everything gathered, even
        /// when that list is empty.
        /// </summary>
        private void MidiReceiveBlock(IntPtr pktlist, IntPtr srcConnRefCon)
        {
            if (MessageReceived == null)
            {
                return;
            }
            
            List<MidiPacket> midiPackets = new List<MidiPacket>();
            // Only Protocol and NumPackets are used from this copy; packet addresses are computed
            // from pktlist directly.
            MidiEventListNative midiEventListNative = Marshal.PtrToStructure<MidiEventListNative>(pktlist);
            PriroraAssert.Assert(midiEventListNative.Protocol == NativeMethods.MIDIProtocolID.kMIDIProtocol_1_0,
                "MIDI protocol received was not the requested version. " +
                $"Expected MIDI Protocol version 1 UMP messages, got {midiEventListNative.Protocol}.");
            
            IntPtr currentEventPacketPtr = pktlist + 4 + 4; // pktlist's MIDIProtocolID enum and numPackets totals 8 bytes.
            for (int i = 0; i < midiEventListNative.NumPackets; i++)
            {
                // Marshalling fills Words from memory that actually holds the inline word data.
                // The next line therefore replaces Words with the address just past the packet
                // header.
                MidiEventPacketNative eventPacketNative = 
                    Marshal.PtrToStructure<MidiEventPacketNative>(currentEventPacketPtr);

                // pktlist's UINT64 TimeStamp and UINT32 WordCount totals 12 bytes.
                eventPacketNative.Words = currentEventPacketPtr + 8 + 4;
                
                PriroraAssert.Assert(eventPacketNative.WordCount != 0, "WordCount is 0.");
                
                // Copy UMP message words into managed memory
                int[] rawUmpMessages = new int[eventPacketNative.WordCount];
                Marshal.Copy(eventPacketNative.Words, rawUmpMessages, 0, (int)eventPacketNative.WordCount);

                // Assemble as many MidiPackets from the UMP messages as we can.
                int i2 = 0;
                // i2 indexes words within this packet and advances by the count each
                // BuildNextMidiPacket call reports. For example, a one-word message followed by a
                // two-word message is read at i2 = 0, then 1, and the loop ends at 3.
                while (i2 < rawUmpMessages.Length)
                {
                    int umpMessagesRead = m_umpMessageTranslator.BuildNextMidiPacket(
                        rawUmpMessages, i2, eventPacketNative.TimeStamp, out MidiPacket midiPacket);
                    
                    // A positive count with a null packet skips those words and keeps going. A
                    // count of 0 or less stops reading this packet's remaining words, but the
                    // outer loop still moves on to the next packet in the list.
                    if (umpMessagesRead > 0)
                    {
                        if (midiPacket != null)
                        {
                            midiPackets.Add(midiPacket);
                        }
                        else
                        {
                            // midiPacket is null if the message is not complete, or is not supported.
                            s_trace.TraceEvent(
                                TraceEventType.Warning, 0,
                                "Read UMP message, but unable to convert it to a valid MidiPacket.");
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(
                            TraceEventType.Error, 0,
                            "Unable to read next ump message, aborting reading current MidiEventList.");
                        break;
                    }
                    
                    i2 += umpMessagesRead;
                }

                // Event packets vary in length, so MIDIEventPacketNext computes the next packet's
                // address from the current one's word count.
                currentEventPacketPtr = NativeMethods.MIDIEventPacketNext(currentEventPacketPtr);
            }
            
            OnMessageReceived(new MidiPacketsEventArgs(midiPackets));
        }

        /// <summary>
        /// Legacy receive callback with the same contract as MidiReceiveBlock. Each native packet's
        /// bytes become one MidiPacket directly, with no translation step.
        /// </summary>
        private void MidiReadProc(IntPtr pktlist, IntPtr readProcRefCon, IntPtr srcConnRefCon)
        {
            if (MessageReceived == null)
            {
                return;
            }
            
            List<MidiPacket> midiPackets = new List<MidiPacket>();
            MidiPacketListNative packetList = Marshal.PtrToStructure<MidiPacketListNative>(pktlist);
            
            // The legacy list header is a 4-byte packet count, so the first packet starts 4 bytes
            // in.
            IntPtr currentPacketPtr = pktlist + 4;
            for (int i = 0; i < packetList.NumPackets; i++)
            {
                MidiPacketNative packet = Marshal.PtrToStructure<MidiPacketNative>(currentPacketPtr);

                // 8 bytes for UInt64 timestamp and 2 bytes for UInt16 data length.
                packet.Data = currentPacketPtr + 8 + 2;

                // The byte count comes from the marshalled header, but the bytes are copied from
                // the inline address computed above, not from the marshalled Data field.
                var midiData = new byte[packet.Length];
                Marshal.Copy(packet.Data, midiData, 0, midiData.Length);

                midiPackets.Add(new MidiPacket(packet.TimeStamp, midiData));

                // Steps past this packet's variable-length data to the start of the next packet.
                currentPacketPtr = LegacyNativeMethods.MIDIPacketNext(currentPacketPtr);
            }

            OnMessageReceived(new MidiPacketsEventArgs(midiPackets));
        }
        
        #region IDisposable Support

        /// <summary>
        /// Releasing the native objects here makes the finalizer unnecessary, so it is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The explicit and finalizer paths release the same objects, since all of them are native;
        /// canDisposeManagedResources is never consulted. Each failing status is logged rather than
        /// thrown, so one failure does not stop the remaining releases.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (!m_disposed)
            {
                CoreMidiError statusCode = 
                    (CoreMidiError)NativeMethods.MIDIClientDispose(m_clientRef);
                if (statusCode != CoreMidiError.Ok)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 0, "Error disposing m_clientRef: {0}", statusCode.ToString());
                }
                
                statusCode = (CoreMidiError)NativeMethods.MIDIEndpointDispose(m_destinationRef);
                if (statusCode != CoreMidiError.Ok)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 0, "Error disposing m_destinationRef: {0}", statusCode.ToString());
                }

                statusCode = (CoreMidiError)NativeMethods.MIDIEndpointDispose(m_sourceRef);
                if (statusCode != CoreMidiError.Ok)
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 0, "Error disposing m_sourceRef: {0}", statusCode.ToString());
                }

                // Set even when a release failed, so a second call does not retry.
                m_disposed = true;
            }
        }

        /// <summary>
        /// Covers instances that are never disposed by running Dispose(false) on the finalizer
        /// thread.
        /// </summary>
        ~CoreMidiVirtualEndpointPair()
        {
            Dispose(false);
        }

        #endregion
    }
}
