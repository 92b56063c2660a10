/*
 * Passes the Mixbus table of DawControlMessage to DawMessageCodeInfo entries to the
 * McuMidiCodeDictionary base constructor. Each entry pairs a message with a hex code, some also
 * with a flag. The int.MaxValue entries use the same single-argument form as the ones marked not
 * supported. The same codes mean different messages in the other DAW tables; for example, 0x4F is
 * AmOff here and Group for Reaper.
 */
#region

using System.Collections.Generic;

#endregion

namespace PRIRORA.DawControl
{
    public class MixbusMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        /// <summary>
        /// The class adds nothing beyond handing its table to the base.
        /// </summary>
        public MixbusMidiCodeDictionaryAdditions() : base(s_messageToMidiNoteOn)
        { }

        /// <summary>
        /// Because the table is static, it is built once before the first constructor call, and
        /// every instance passes the same dictionary to the base. A duplicate key would make the
        /// collection initializer throw the first time the class is used.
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
            {DawControlMessage.Nudge, new DawMessageCodeInfo(0x55, true)},
            {DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue)}, // not supported
            {DawControlMessage.ShowDynStriptools, new DawMessageCodeInfo(0x2D, true)},
            {DawControlMessage.Group, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.AmOff, new DawMessageCodeInfo(0x4F, true)},
            {DawControlMessage.TcSolo, new DawMessageCodeInfo(int.MaxValue)}, // not supported
            {DawControlMessage.SoloClear, new DawMessageCodeInfo(0x5A, true)},
            {DawControlMessage.TcDrop, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.PunchIn, new DawMessageCodeInfo(0x57, true)},
            {DawControlMessage.TcReplace, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.PunchOut, new DawMessageCodeInfo(0x58, true)} 
        };
    }
}
