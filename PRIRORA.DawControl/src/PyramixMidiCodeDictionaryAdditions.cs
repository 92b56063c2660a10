/*
 * Passes the Pyramix table of DawControlMessage to DawMessageCodeInfo entries to the
 * McuMidiCodeDictionary base constructor. Several Assign messages, GlobalView and Marker are given
 * int.MaxValue instead of a code. Codes shared with other tables can map to different messages:
 * 0x4F is ShowEqStriptools here but AmOff for Mixbus, and 0x2D is ShowAuxBusses here but
 * ShowDynStriptools for Mixbus.
 */
#region

using System.Collections.Generic;

#endregion

namespace PRIRORA.DawControl
{
    public class PyramixMidiCodeDictionaryAdditions : McuMidiCodeDictionary
    {
        /// <summary>
        /// The class adds nothing beyond handing its table to the base.
        /// </summary>
        public PyramixMidiCodeDictionaryAdditions() : base(s_messageToMidiNoteOn)
        { }

        /// <summary>
        /// Because the table is static, it is built once and shared by every instance's base call.
        /// Each message and each code appears only once, and a duplicate key would make the
        /// initializer throw the first time the class is used.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            {DawControlMessage.AssignTrack, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.ShowMixBusses, new DawMessageCodeInfo(0x28, true)},
            {DawControlMessage.AssignSend, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.ShowAuxGroups, new DawMessageCodeInfo(0x29, false)},
            {DawControlMessage.AssignPlugin, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.AssignEQ, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.ShowMixGroups, new DawMessageCodeInfo(0x2C, true)},
            {DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.ShowAuxBusses, new DawMessageCodeInfo(0x2D, false)},
            {DawControlMessage.GlobalView, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.AmOff, new DawMessageCodeInfo(0x33, true)},
            {DawControlMessage.ViewMidiTracks, new DawMessageCodeInfo(0x3E, false)},
            {DawControlMessage.ViewInputs, new DawMessageCodeInfo(0x3F, false)},
            {DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40, false)},
            {DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41, false)},
            {DawControlMessage.ViewAux, new DawMessageCodeInfo(0x42, false)},
            {DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43, false)},
            {DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44, false)},
            {DawControlMessage.ViewUser, new DawMessageCodeInfo(0x45, false)},
            {DawControlMessage.AmTrim, new DawMessageCodeInfo(0x4C, true)},
            {DawControlMessage.ShowEqStriptools, new DawMessageCodeInfo(0x4F, true)},
            {DawControlMessage.Marker, new DawMessageCodeInfo(int.MaxValue)},
            {DawControlMessage.ShowDynStriptools, new DawMessageCodeInfo(0x54, true)},
            {DawControlMessage.ShowMicPreSection, new DawMessageCodeInfo(0x55, true)},
        };
    }
}
