using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class FactorRealSnapshotStorageGenericStorage : ScalableRealSnapshotStorageGenericStorage
    {
        public FactorRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection,
                                                       bool? dynamicallyAutomateValue = null)
            : base(genericFunction, autoSection, dynamicallyAutomateValue)
        {
        }

        /// <summary>
        /// Scales the value accounting for the type of scaling require ie factor or offset.
        /// </summary>
        /// <param name="originalStartValue">The original start value.</param>
        /// <param name="originalEndValue">The original end value.</param>
        /// <param name="scaleFraction">The fraction of the way along the snapshot to apply the scaled value.</param>
        /// <param name="newStartValue">The updated start value if supplied otherwise the original start value will be used.</param>
        /// <returns>The verified value that is scaled from the original value.</returns>
        public override double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1.0, double? newStartValue = null)
        {
            // Interpolates geometrically: start 1, end 4 and fraction 0.5 give 2. A start of 0
            // divides by zero.
            return (newStartValue?? originalStartValue) * Math.Pow(originalEndValue / originalStartValue, scaleFraction);
        }
    }
}
