/*
 * Passes the raw readings of the first meter bar to a RawArrayMeterDriver as one array, in entry
 * order. The values get no dB conversion, clamping or combining, and NaN readings pass through
 * unchanged. Invalid output or a missing bar turns the driver off, and manual display mode leaves
 * it alone.
 */
using PRIRORA.DeviceManagement.IO.RawMeter;
using PRIRORA.NetworkTypes;
using PRIRORA.MeterSlotsLib;
using PRIRORA.DisplayUtils;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class LissajousGraphAssignerControl : MeterAssignerControl
    {
        public LissajousGraphAssignerControl(string name, AssignerRegularity regularity, int regular, int index, RawArrayMeterDriver meterDriver) 
            : base(name, regularity, regular, index, meterDriver)
        {
        }

        public override void UpdateLevel()
        {
            if (ManualMeterDisplayMode)
            {
                // Do not update meter automatically
            }
            else
            {
                // The constructor only accepts a RawArrayMeterDriver, so this cast gives the
                // driver that was passed in.
                var driver = m_meterDrivers[0] as RawArrayMeterDriver;
                var meterBarInfo = m_meterBarInfos[0];
                if (m_outputValidity != OutputValidity.Valid || meterBarInfo == null)
                {
                    driver.TurnOff();
                }
                else
                {
                    var meterEntries = meterBarInfo.MeterEntries;
                    // Element i holds the reading of entry i, so the array length always equals
                    // the entry count.
                    var rawValues = new double[meterEntries.Count];
                    for (var i = 0; i < meterEntries.Count; i++)
                    {
                        var meterEntry = meterEntries[i];
                        rawValues[i] = MeterSlots.GetRawMeterValue(meterEntry);
                    }
                    driver.SendValueArray(rawValues);
                }
            }
        }
    }
}
