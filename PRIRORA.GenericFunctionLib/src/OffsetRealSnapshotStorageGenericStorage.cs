/*
 * Snapshot storage for real values that scales additively: the original span, times the fraction,
 * is added to the new start if given, otherwise to the original start.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class OffsetRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage
    {
        public OffsetRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection,
            bool? dynamicallyAutomateValue = null)
            : base(genericFunction, autoSection, dynamicallyAutomateValue)
        {
        }

        public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null)
        {
            // Example: start 2, end 6, fraction 0.5, new start 10 gives 10 + 4 × 0.5 = 12.
            return (newStartValue ?? originalStartValue) + ((originalEndValue - originalStartValue) * scaleFraction);
        }
    }
}
