using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw
{
    /// <summary>
    /// A strip's DAW meter: the levels (lit segments) and overloads the DAW sends for the strip's
    /// left and right sides go into the DAW meter values cache, where meter displays read them
    /// through the meter entries of the prepare data.
    /// </summary>
    public class DawStripMeterAssignerFunction : MeterDawAssignerFunction
    {
        private const short MeterType = 0;

        private readonly MeterValuesCache m_dawMeters;

        public DawStripMeterAssignerFunction(FunctionId functionId, string[] legends, MeterValuesCache dawMeters)
            : base(functionId, legends)
        {
            m_dawMeters = dawMeters;
            foreach (var msg in new[] { DawControlMessage.MetersLeft, DawControlMessage.MetersRight, DawControlMessage.MeterOverloadLeft, DawControlMessage.MeterOverloadRight })
            {
                AddAdditionalMessageHandler(msg, sendsToDaw: false, receivesFromDaw: true);
            }
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            var isLeft = dawControlMessage == DawControlMessage.MetersLeft || dawControlMessage == DawControlMessage.MeterOverloadLeft;
            var slot = (isLeft ? LeftMeterSlotInfo : RightMeterSlotInfo).SlotIndex;
            switch (valueToProcess)
            {
                case IntDawControlValue level:
                    m_dawMeters.UpdateMeter(MeterType, slot, level.Value, null, null);
                    break;
                case BoolDawControlValue overload:
                    var currentLevel = m_dawMeters.GetRawMeterValue(new MeterEntry(MeterDomain.Daw, MeterType, slot));
                    m_dawMeters.UpdateMeter(MeterType, slot, currentLevel, null, overload.Value);
                    break;
            }
        }
    }
}
