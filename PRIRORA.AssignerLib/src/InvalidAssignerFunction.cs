/*
 * Marks an invalid map entry: both input and output are Invalid, the LED display is
 * LedDisplayNone, and all input is ignored. Optional legends are added at construction. When
 * trackTouch is false, touch is reset in the prepare data each time it is collated.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Represents an invalid entry in an assigner map
    /// </summary>
    public class InvalidAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// True by default. When false, CollatePrepareData resets touch after the base class has
        /// filled the prepare data.
        /// </summary>
        private readonly bool m_trackTouch;

        public InvalidAssignerFunction(FunctionId functionId, LedColourType baseColour = LedColourType.Green,
            IReadOnlyList<string> legends = null, bool trackTouch = true)
            : base(functionId, DisplayAs.LedDisplayNone, null, InputValidity.Invalid,
                  OutputValidity.Invalid, DisplayUnits.None, baseColour, true)
        {
            m_trackTouch = trackTouch;

            // Null legends are skipped.
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        public InvalidAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            LedColourType baseColour = LedColourType.Green,
            IReadOnlyList<string> legends = null, bool trackTouch = true) : 
            this(new FunctionId(name, regularity, regular, index), baseColour, legends, trackTouch)
        {
        }

        protected override internal void Input(ValueEventArgs e)
        {
            // no input
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();

            // Runs after the base class so the reset overrides whatever touch setting the base
            // class wrote.
            if (!m_trackTouch)
            {
                ResetTouch(PrepareData);
            }
        }
    }
}
