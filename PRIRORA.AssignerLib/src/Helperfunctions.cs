/*
 * Copies chosen parts of prepare data onto an assigner function in one call, which the switch
 * adaptors use to mirror the function they front.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib {
    public static class HelperFunctions {
        /// <summary>
        /// Each flag gates one part, while display units are always copied; every setter is called
        /// with false, and a single PrepareAgainNoDisplay call follows them all.
        /// </summary>
        public static void PassOnPrepareData(PrepareEventArgs e, AssignerFunction func,
         bool passOnLegends = false, bool passOnBaseColour = true, 
            bool passOnOutputValidity = true, bool passOnInputValidity = true) {
         if (passOnInputValidity) {
          func.SetInputValidity(e.InputValid, false);
         }

         if (passOnOutputValidity) {
          func.SetOutputValidity(e.OutputValid, false);
         }

         func.SetDisplayUnits(e.DisplayUnits, false);

         if (passOnBaseColour) {
          func.SetBaseColour(e.BaseColour, false);
         }

         if (passOnLegends) {
          func.ReplaceLegends(e.Legends, false);
         }

         func.PrepareAgainNoDisplay();
        }
    }
}
