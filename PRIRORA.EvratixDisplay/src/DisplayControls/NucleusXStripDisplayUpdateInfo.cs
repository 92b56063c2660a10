/*
 * Carries one update's pending changes for the strip's test controls, where a null field means
 * that item did not change. Init fills every field with Off or 0, ResetToNulls clears them all,
 * and DeepCopy copies another instance field by field. Each of these first runs the base class
 * version.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public class NucleusXStripDisplayUpdateInfo : UpdateInfoForQuanoVia
    {
        public LedColourType? m_testRightEncoderColour;
        public LedColourType? m_testRightFaderColour;
        public LedColourType? m_testStripEncoderColour;
        public LedColourType? m_testStripFaderColour;
        public LedColourType? m_testFootSwitchA;
        public LedColourType? m_testFootSwitchB;

        public Double? m_testStripFaderValue;
        public Double? m_testRightEncoderValue;
        public Double? m_testStripEncoderValue;

        /// <summary>
        /// Sets a full starting state, so the first update carries a value for every item.
        /// </summary>
        public override void Init()
        {
            base.Init();

            m_testRightEncoderColour = LedColourType.Off;
            m_testRightFaderColour = LedColourType.Off;
            m_testRightEncoderColour = LedColourType.Off;
            m_testRightFaderColour = LedColourType.Off;
            m_testStripEncoderColour = LedColourType.Off;
            m_testStripFaderColour = LedColourType.Off;
            m_testFootSwitchA = LedColourType.Off;
            m_testFootSwitchB = LedColourType.Off;
            m_testStripFaderValue = 0;
            m_testRightEncoderValue = 0;
            m_testStripEncoderValue = 0;
        }

        /// <summary>
        /// With every field null, DoDisplayUpdate redraws none of these items and uses its latest
        /// values for any partial change.
        /// </summary>
        public override void ResetToNulls()
        {
            base.ResetToNulls();

            m_testRightEncoderColour = null;
            m_testRightFaderColour = null;
            m_testStripEncoderColour = null;
            m_testStripFaderColour = null;
            m_testFootSwitchA = null;
            m_testFootSwitchB = null;
            m_testStripFaderValue = null;
            m_testRightEncoderValue = null;
            m_testStripEncoderValue = null;
        }

        public override void DeepCopy(UpdateInfoForQuanoVia info)
        {
            base.DeepCopy(info);

            // On a wrong type the assertion fails and the method returns with only the base fields
            // copied.
            if (info is not NucleusXStripDisplayUpdateInfo nxsInfo)
            {
                PriroraAssert.Fail($"NucleusX Tile unable to deep copy invalid UpdateInfo");

                return;
            }

            // The nullable value-type fields are copied by value, so later changes to the source
            // do not affect this copy.
            m_testRightEncoderColour = nxsInfo.m_testRightEncoderColour;
            m_testRightFaderColour = nxsInfo.m_testRightFaderColour;
            m_testStripEncoderColour = nxsInfo.m_testStripEncoderColour;
            m_testStripFaderColour = nxsInfo.m_testStripFaderColour;
            m_testFootSwitchA = nxsInfo.m_testFootSwitchA;
            m_testFootSwitchB = nxsInfo.m_testFootSwitchB;
            m_testStripFaderValue = nxsInfo.m_testStripFaderValue;
            m_testRightEncoderValue = nxsInfo.m_testRightEncoderValue;
            m_testStripEncoderValue = nxsInfo.m_testStripEncoderValue;
        }
    }
}
