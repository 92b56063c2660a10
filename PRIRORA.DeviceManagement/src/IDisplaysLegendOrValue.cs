/*
 * Contract for showing prepare data, or a value formatted through a string generator with the last
 * prepare data.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.DisplayUtils;

namespace PRIRORA.DeviceManagement
{
    public interface IDisplaysLegendOrValue
    {
        void DisplayPrepareData(PrepareEventArgs args);
        void DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, bool recentlyMoved);
    }
}
