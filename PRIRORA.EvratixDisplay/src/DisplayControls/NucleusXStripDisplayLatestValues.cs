/*
 * Keeps the last drawn value and colour of each test encoder and fader, so that DoDisplayUpdate
 * can redraw when an update supplies only one of them.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public class NucleusXStripDisplayLatestValues : QuanoViaControlUpdateThreadLatestValues
    {
        public Double TestStripEncoderValue { get; set; }
        public LedColourType TestStripEncoderColour { get; set; }

        public Double TestRightEncoderValue { get; set; }
        public LedColourType TestRightEncoderColour { get; set; }

        public Double TestStripFaderValue { get; set; }
        public LedColourType TestStripFaderColour { get; set; }
    }
}
