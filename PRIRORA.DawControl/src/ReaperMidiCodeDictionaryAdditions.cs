/*
 * Passes the Reaper table of DawControlMessage to DawMessageCodeInfo entries to the
 * McuMidiCodeDictionary base constructor. Unlike the Mixbus table, Group, TcDrop and TcReplace get
 * real codes here (0x4F, 0x57 and 0x58), and only TcSolo keeps int.MaxValue.
 */
#region

using System.Collections.Generic;

#endregion

namespace PRIRORA.DawControl
{
    public class ReaperMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        public ReaperMidiCodeDictionaryAdditions() : base(s_messageToMidiNoteOn)
        { }

        /// <summary>
        /// Because the table is static, it is built once and shared by every instance. A duplicate
        /// key would make the initializer throw the first time the class is used.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            {DawControlMessage.ViewMidiTracks, new DawMessageCodeInfo(0x3E, false)},
            {DawControlMessage.ViewInputs, new DawMessageCodeInfo(0x3F, false)},
            {DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40, false)},
            {DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41, false)},
            {DawControlMessage.ViewAux, new DawMessageCodeInfo(0x42, false)},
            {DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43, false)},
            {DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44, false)},
            {DawControlMessage.ViewUser, new DawMessageCodeInfo(0x45, false)},
            {DawControlMessage.AmTrim, new DawMessageCodeInfo(0x4C, true)},
            {DawControlMessage.Group, new DawMessageCodeInfo(0x4F, true)},
            {DawControlMessage.Nudge, new DawMessageCodeInfo(0x55, true)},
            {DawControlMessage.TcDrop, new DawMessageCodeInfo(0x57, true)},
            {DawControlMessage.TcReplace, new DawMessageCodeInfo(0x58, true)},
            {DawControlMessage.TcSolo, new DawMessageCodeInfo(int.MaxValue)}, // Unsupported
            {DawControlMessage.SoloClear, new DawMessageCodeInfo(0x5A, true)},
        };
    }
}
