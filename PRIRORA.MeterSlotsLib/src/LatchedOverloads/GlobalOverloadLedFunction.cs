using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib.LatchedOverloads
{
    /// <summary>
    /// The "MeterGlobalOverload" LED: lit while any meter holds a latched overload.
    /// </summary>
    public class GlobalOverloadLedFunction : ReadonlyLedAssignerFunction, IGlobalLatchedOverloadsUpdater
    {
        public GlobalOverloadLedFunction()
            : base("MeterGlobalOverload", AssignerRegularity.SystemWide, 0, 0, LedStatus.Off, new[] { "Ovld", "Overload" }, LedColourType.Red)
        {
        }

        public void UpdateOverloadState(bool isOverloaded)
        {
            SendLedStatusToDisplays(isOverloaded ? LedStatus.On : LedStatus.Off);
        }
    }
}
