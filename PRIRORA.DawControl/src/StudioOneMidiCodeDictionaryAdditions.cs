/*
 * Passes the Studio One table of DawControlMessage to DawMessageCodeInfo entries to the
 * McuMidiCodeDictionary base constructor. Here 0x57 is AutoPunch, while the Reaper and Mixbus
 * tables use it for TcDrop and PunchIn.
 */
#region

using System.Collections.Generic;

#endregion

namespace PRIRORA.DawControl
{
    public class StudioOneMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        public StudioOneMidiCodeDictionaryAdditions() : base(s_messageToMidiNoteOn)
        { }

        /// <summary>
        /// Because the table is static, it is built once and shared by every instance. AssignEQ,
        /// AssignInst and TcScrub are given int.MaxValue instead of a code.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            {DawControlMessage.AssignEQ, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.AssignInsertBypass, new DawMessageCodeInfo(0x2C, true)},
            {DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40, false)},
            {DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41, false)},
            {DawControlMessage.ViewFxChannels, new DawMessageCodeInfo(0x42, false)},
            {DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43, false)},
            {DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44, false)},
            {DawControlMessage.ViewRemoteBanks, new DawMessageCodeInfo(0x45, false)},
            {DawControlMessage.AutoPunch, new DawMessageCodeInfo(0x57, true)},
            {DawControlMessage.SoloClear, new DawMessageCodeInfo(0x5A, true)},
            {DawControlMessage.TcScrub, new DawMessageCodeInfo(int.MaxValue)}, // Timecode is not supported by this DAW
        };
    }
}
