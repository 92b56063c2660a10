/*
 * Holds the table of MCU note codes for keys and lamps, and merges a DAW's own entries over it per
 * instance. The static standard table is copied into each instance, and the additions passed by a
 * subclass then overwrite or extend that copy to give Codes. The additions are also kept on their
 * own, so McuNoteOnMidiCodeLookup can apply them last when it maps notes back to messages.
 * StripMessages tells that lookup which entries take one note per strip instead of a single note.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The MCU note-on codes of the keys and lamps. The strip messages give the code of strip 0,
    /// one note up per strip. A DAW's additions replace or add entries, and win where two messages
    /// share a note.
    /// </summary>
    public class McuMidiCodeDictionary
    {
        /// <summary>
        /// For these messages the code is that of strip 0, and strip n uses code + n: Solo at 0x08
        /// on strip 3 is 0x0B. Their standard codes start 8 notes apart (0x00, 0x08, 0x10, 0x18,
        /// 0x20), and Touched at 0x68 is 8 below MasterFaderTouched at 0x70. A per-strip run
        /// therefore fits in its gap only with up to 8 strips.
        /// </summary>
        public static readonly IReadOnlySet<DawControlMessage> StripMessages = new HashSet<DawControlMessage>
        {
            DawControlMessage.RecReady, DawControlMessage.Solo, DawControlMessage.Cut, DawControlMessage.Select,
            DawControlMessage.ChVSel, DawControlMessage.Touched,
        };

        /// <summary>
        /// Shared by all instances and only read, in the constructor, where each instance takes its
        /// own copy. A message not listed here has no note unless a DAW's additions give it one;
        /// for such a message the lookup returns int.MaxValue.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_standardCodes = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            { DawControlMessage.RecReady, new DawMessageCodeInfo(0x00, true) },
            { DawControlMessage.Solo, new DawMessageCodeInfo(0x08, true) },
            { DawControlMessage.Cut, new DawMessageCodeInfo(0x10, true) },
            { DawControlMessage.Select, new DawMessageCodeInfo(0x18, true) },
            { DawControlMessage.ChVSel, new DawMessageCodeInfo(0x20) },
            { DawControlMessage.AssignTrack, new DawMessageCodeInfo(0x28, true) },
            { DawControlMessage.AssignSend, new DawMessageCodeInfo(0x29, true) },
            { DawControlMessage.AssignPanSur, new DawMessageCodeInfo(0x2A, true) },
            { DawControlMessage.AssignPlugin, new DawMessageCodeInfo(0x2B, true) },
            { DawControlMessage.AssignEQ, new DawMessageCodeInfo(0x2C, true) },
            { DawControlMessage.AssignInst, new DawMessageCodeInfo(0x2D, true) },
            { DawControlMessage.BanksBankLeft, new DawMessageCodeInfo(0x2E) },
            { DawControlMessage.BanksBankRight, new DawMessageCodeInfo(0x2F) },
            { DawControlMessage.BanksChanLeft, new DawMessageCodeInfo(0x30) },
            { DawControlMessage.BanksChanRight, new DawMessageCodeInfo(0x31) },
            { DawControlMessage.CsFlip, new DawMessageCodeInfo(0x32, true) },
            { DawControlMessage.GlobalView, new DawMessageCodeInfo(0x33, true) },
            { DawControlMessage.NameVal, new DawMessageCodeInfo(0x34) },
            { DawControlMessage.SmpteBeats, new DawMessageCodeInfo(0x35) },
            { DawControlMessage.F1, new DawMessageCodeInfo(0x36) },
            { DawControlMessage.F2, new DawMessageCodeInfo(0x37) },
            { DawControlMessage.F3, new DawMessageCodeInfo(0x38) },
            { DawControlMessage.F4, new DawMessageCodeInfo(0x39) },
            { DawControlMessage.F5, new DawMessageCodeInfo(0x3A) },
            { DawControlMessage.F6, new DawMessageCodeInfo(0x3B) },
            { DawControlMessage.F7, new DawMessageCodeInfo(0x3C) },
            { DawControlMessage.F8, new DawMessageCodeInfo(0x3D) },
            { DawControlMessage.ViewMidiTracks, new DawMessageCodeInfo(0x3E) },
            { DawControlMessage.ViewInputs, new DawMessageCodeInfo(0x3F) },
            { DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40) },
            { DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41) },
            { DawControlMessage.ViewAux, new DawMessageCodeInfo(0x42) },
            { DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43) },
            { DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44) },
            { DawControlMessage.ViewUser, new DawMessageCodeInfo(0x45) },
            { DawControlMessage.EdShift, new DawMessageCodeInfo(0x46) },
            { DawControlMessage.EdOption, new DawMessageCodeInfo(0x47) },
            { DawControlMessage.EdCtrl, new DawMessageCodeInfo(0x48) },
            { DawControlMessage.EdAlt, new DawMessageCodeInfo(0x49) },
            { DawControlMessage.AmRead, new DawMessageCodeInfo(0x4A, true) },
            { DawControlMessage.AmWrite, new DawMessageCodeInfo(0x4B, true) },
            { DawControlMessage.AmTrim, new DawMessageCodeInfo(0x4C, true) },
            { DawControlMessage.AmTouch, new DawMessageCodeInfo(0x4D, true) },
            { DawControlMessage.AmLatch, new DawMessageCodeInfo(0x4E, true) },
            { DawControlMessage.Group, new DawMessageCodeInfo(0x4F, true) },
            { DawControlMessage.EdSave, new DawMessageCodeInfo(0x50, true) },
            { DawControlMessage.EdUndo, new DawMessageCodeInfo(0x51, true) },
            { DawControlMessage.Cancel, new DawMessageCodeInfo(0x52) },
            { DawControlMessage.Enter, new DawMessageCodeInfo(0x53) },
            { DawControlMessage.Marker, new DawMessageCodeInfo(0x54, true) },
            { DawControlMessage.Nudge, new DawMessageCodeInfo(0x55, true) },
            { DawControlMessage.TcCycle, new DawMessageCodeInfo(0x56, true) },
            { DawControlMessage.TcDrop, new DawMessageCodeInfo(0x57, true) },
            { DawControlMessage.TcReplace, new DawMessageCodeInfo(0x58, true) },
            { DawControlMessage.TcClick, new DawMessageCodeInfo(0x59, true) },
            { DawControlMessage.TcSolo, new DawMessageCodeInfo(0x5A, true) },
            { DawControlMessage.TcRw, new DawMessageCodeInfo(0x5B, true) },
            { DawControlMessage.TcFw, new DawMessageCodeInfo(0x5C, true) },
            { DawControlMessage.TcStop, new DawMessageCodeInfo(0x5D, true) },
            { DawControlMessage.TcPlay, new DawMessageCodeInfo(0x5E, true) },
            { DawControlMessage.TcRec, new DawMessageCodeInfo(0x5F, true) },
            { DawControlMessage.CursorUp, new DawMessageCodeInfo(0x60) },
            { DawControlMessage.CursorDown, new DawMessageCodeInfo(0x61) },
            { DawControlMessage.CursorLeft, new DawMessageCodeInfo(0x62) },
            { DawControlMessage.CursorRight, new DawMessageCodeInfo(0x63) },
            { DawControlMessage.CursorMode, new DawMessageCodeInfo(0x64, true) },
            { DawControlMessage.TcScrub, new DawMessageCodeInfo(0x65, true) },
            { DawControlMessage.FootUserA, new DawMessageCodeInfo(0x66) },
            { DawControlMessage.FootUserB, new DawMessageCodeInfo(0x67) },
            { DawControlMessage.Touched, new DawMessageCodeInfo(0x68) },
            { DawControlMessage.MasterFaderTouched, new DawMessageCodeInfo(0x70) },
            { DawControlMessage.SiTimecode, new DawMessageCodeInfo(0x71) },
            { DawControlMessage.SiBarBeats, new DawMessageCodeInfo(0x72) },
            { DawControlMessage.SiRudeSolo, new DawMessageCodeInfo(0x73) },
            { DawControlMessage.RelayClick, new DawMessageCodeInfo(0x76) },
        };

        /// <summary>
        /// The merged table for this DAW: the standard codes with this instance's additions applied
        /// over them.
        /// </summary>
        private readonly Dictionary<DawControlMessage, DawMessageCodeInfo> m_codes;

        /// <summary>
        /// Standard codes only, for DAWs with no entries of their own; Additions is then empty.
        /// </summary>
        public McuMidiCodeDictionary() : this(null)
        {
        }

        /// <summary>
        /// Protected, so only subclasses pass additions, as the per-DAW dictionaries chosen in
        /// McuProtocolHandler.CreateMidiCodeDictionary do.
        /// </summary>
        protected McuMidiCodeDictionary(IReadOnlyDictionary<DawControlMessage, DawMessageCodeInfo> additions)
        {
            // A fresh copy, so writing the additions below leaves the static table and other DAWs'
            // dictionaries unchanged.
            m_codes = new Dictionary<DawControlMessage, DawMessageCodeInfo>(s_standardCodes);
            // Null becomes an empty dictionary, so Additions is never null and both the loop below
            // and the lookup can enumerate it.
            Additions = additions ?? new Dictionary<DawControlMessage, DawMessageCodeInfo>();
            foreach (var addition in Additions)
            {
                // The indexer replaces an existing entry or adds a new one, so an addition for a
                // standard message changes that message's code.
                m_codes[addition.Key] = addition.Value;
            }
        }

        /// <summary>
        /// A read-only view over the merged table; callers can't change it through this property.
        /// </summary>
        public IReadOnlyDictionary<DawControlMessage, DawMessageCodeInfo> Codes => m_codes;

        /// <summary>
        /// Kept apart from Codes because a DAW may give a message a note that a standard message
        /// also uses. Applied last, the addition wins that note when notes are mapped back to
        /// messages.
        /// </summary>
        public IReadOnlyDictionary<DawControlMessage, DawMessageCodeInfo> Additions { get; }
    }
}
