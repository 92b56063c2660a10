/*
 * Four gain meters that differ only in how readings from several meter entries are combined. Gate
 * status and auto-mix gate pass Max, while compressor and auto-mix pass Min. Reading, dB
 * conversion and driving the meter all happen in
 * InstantaneousGainMeterAssignerControl.UpdateLevel.
 */
namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class GateStatusMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        /// <summary>
        /// Max keeps the highest dB reading; -20 and -6 give -6.
        /// </summary>
        public GateStatusMeterAssignerControl(string name, PRIRORA.NetworkTypes.AssignerRegularity regularity, int regular, int index, IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) : base(name, regularity, regular, index, meterRangeInfo, meterDriver, CombineAs.Max) {
        }
    }
    public class CompMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        /// <summary>
        /// Min keeps the lowest dB reading; -4 and -10 give -10.
        /// </summary>
        public CompMeterAssignerControl(string name, PRIRORA.NetworkTypes.AssignerRegularity regularity, int regular, int index, IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) : base(name, regularity, regular, index, meterRangeInfo, meterDriver, CombineAs.Min) {
        }
    }
    public class AutoMixMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        /// <summary>
        /// Uses the same Min fold as the compressor meter.
        /// </summary>
        public AutoMixMeterAssignerControl(string name, PRIRORA.NetworkTypes.AssignerRegularity regularity, int regular, int index, IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) : base(name, regularity, regular, index, meterRangeInfo, meterDriver, CombineAs.Min) {
        }
    }
    public class AutoMixGateMeterAssignerControl : InstantaneousGainMeterAssignerControl
    {
        /// <summary>
        /// Uses the same Max fold as the gate status meter.
        /// </summary>
        public AutoMixGateMeterAssignerControl(string name, PRIRORA.NetworkTypes.AssignerRegularity regularity, int regular, int index, IHasMeterRangeInfo meterRangeInfo, TileMeterDriver meterDriver) : base(name, regularity, regular, index, meterRangeInfo, meterDriver, CombineAs.Max) {
        }
    }
}
