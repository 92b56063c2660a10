using System.Collections.Generic;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// A SysEx message from an MCU unit: F0 00 00 66, the unit id, the message id, the payload,
    /// F7. The unit id tells a master from an extender; Logic Pro knows its own pair of ids.
    /// </summary>
    public class McuDawSysExMessage : DawSysExMessage
    {
        private readonly byte m_unitId;

        public McuDawSysExMessage(byte[] sysExPayload, byte sysExMessageId, bool isMaster, DawType dawType)
            : base(sysExPayload, sysExMessageId)
        {
            var masterUnitId = dawType == DawType.LogicPro ? 0x10 : 0x14;
            m_unitId = (byte)(isMaster ? masterUnitId : masterUnitId + 1);
        }

        public override byte[] ToBinary()
        {
            var bytes = new List<byte> { 0xF0, 0x00, 0x00, 0x66, m_unitId, SysExMessageId };
            bytes.AddRange(Payload);
            bytes.Add(0xF7);
            return bytes.ToArray();
        }
    }
}
