/*
 * A knob assigner that also carries a mapped law: lists of control reference points and function
 * values, plus two flags for the first and last sections, handed on during preparation. Otherwise
 * it behaves as KnobGenericAssignerFunction. Preparation puts the mapping into a
 * MappedLawRealPrepareEventArgs first and then lets the base class add the travel range and knob
 * settings.
 */
namespace PRIRORA.GenericFunctionLib
{
    using NetworkTypes;

    using System.Collections.Generic;

    public class MappedLawKnobGenericAssignerFunction : KnobGenericAssignerFunction
    {
        /// <summary>
        /// Stored as given and passed on to the prepare data; the constructor neither copies nor
        /// checks these lists.
        /// </summary>
        private readonly IReadOnlyList<double> m_mappedControlRefPoints;
        private readonly IReadOnlyList<double> m_mappedFunctionValues;
        private readonly bool m_firstSectionConstantValue;
        private readonly bool m_lastSectionConstantValue;

        /// <summary>
        /// Builds the FunctionId from its parts and forwards to the other constructor; legends
        /// arrives as an array and is passed where the base expects an IReadOnlyList.
        /// </summary>
        public MappedLawKnobGenericAssignerFunction(string name, AssignerRegularity regularity,
            int regular, int index, DisplayAs displayAs, string[] legends,
            RealGenericFunction genFunc,
            IReadOnlyList<double> mappedControlRefPoints,
            IReadOnlyList<double> mappedFunctionValues,
            bool firstSectionConstantValue = false,
            bool lastSectionConstantValue = false,
            bool inverted = false, ScaleType scale = ScaleType.Linear,
            double travelMultiplier = 1,
            DisplayUnits displayUnits = DisplayUnits.Value,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false,
            bool topDownVerticalTravel = false) :
                this(new FunctionId(name, regularity, regular, index), displayAs, legends,
                    genFunc, mappedControlRefPoints, mappedFunctionValues, firstSectionConstantValue,
                    lastSectionConstantValue,
                    inverted, scale, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation,
                    topDownVerticalTravel)
        { }

        /// <summary>
        /// Acceleration limits are fixed to NaN and skew stays at its default. So a mapped-law knob
        /// gets a shared cached settings object whenever it is not inverted and has neither
        /// infinite rotation nor top-down travel.
        /// </summary>
        public MappedLawKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs,
            string[] legends, RealGenericFunction genFunc,
            IReadOnlyList<double> mappedControlRefPoints,
            IReadOnlyList<double> mappedFunctionValues,
            bool firstSectionConstantValue = false,
            bool lastSectionConstantValue = false,
            bool inverted = false, ScaleType scale = ScaleType.Linear,
            double travelMultiplier = 1,
            DisplayUnits displayUnits = DisplayUnits.Value,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false,
            bool topDownVerticalTravel = false) :
        base(functionId, displayAs, legends, genFunc,
                inverted, scale, double.NaN, double.NaN, travelMultiplier, displayUnits,
                linkingBehaviour, infiniteRotation, topDownVerticalTravel)
        {
            m_mappedControlRefPoints = mappedControlRefPoints;
            m_mappedFunctionValues = mappedFunctionValues;
            m_firstSectionConstantValue = firstSectionConstantValue;
            m_lastSectionConstantValue = lastSectionConstantValue;
        }

        /// <summary>
        /// Places a MappedLawRealPrepareEventArgs in PrepareData before calling the base, whose
        /// override keeps PrepareData only when it is a RealPrepareEventArgs.
        /// </summary>
        protected override void CollatePrepareData()
        {
            var mappedLawRealPrepare = PrepareData as MappedLawRealPrepareEventArgs;
            if (mappedLawRealPrepare == null)
            {
                mappedLawRealPrepare = new MappedLawRealPrepareEventArgs();
                PrepareData = mappedLawRealPrepare;
            }

            mappedLawRealPrepare.MappedControlRefPoints = m_mappedControlRefPoints;
            mappedLawRealPrepare.MappedFunctionValues = m_mappedFunctionValues;
            mappedLawRealPrepare.FirstSectionConstantValue = m_firstSectionConstantValue;
            mappedLawRealPrepare.LastSectionConstantValue = m_lastSectionConstantValue;

            // Runs after the mapping fields are set, so when the base keeps this object it adds
            // the travel range and knob settings to it.
            base.CollatePrepareData();
        }
    }
}
