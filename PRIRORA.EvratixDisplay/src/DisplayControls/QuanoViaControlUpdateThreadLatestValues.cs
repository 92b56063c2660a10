/*
 * State kept across display updates; NucleusXStripDisplay draws test items only while
 * TestModeActive is set.
 */
namespace PRIRORA.EvratixDisplay.DisplayControls
{
    public abstract class QuanoViaControlUpdateThreadLatestValues
    {
        public bool TestModeActive { get; set; }

        public bool ScreenSaverActive { get; set; }
    }
}
