using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Static class containing extentions methods relating to the use of IActionLinkable
    /// </summary>
    public static class ActionLink
    {
        /// <summary>
        /// Links two IEnumerables of GenericAssignerFunction.
        ///
        /// The lowest common number of valid IActionLinkable entries are matched up from each list 1:1.
        /// </summary>
        /// <param name="leftFunctions"></param>
        /// <param name="rightFunctions"></param>
        public static void LinkWith(this IEnumerable<GenericAssignerFunction> leftFunctions,
            IEnumerable<GenericAssignerFunction> rightFunctions)
        {
            // Zip stops at the shorter sequence, so any extra linkable functions on the longer
            // side keep their old partner. For example, 3 left and 2 right give 2 pairs. Links are
            // set both ways.
            foreach (var zip in leftFunctions.AllActionLinkable()
                .Zip(rightFunctions.AllActionLinkable(), (left, right) => new {left, right}))
            {
                (zip.left as IActionLinkable).LinkedPartner = zip.right;
                (zip.right as IActionLinkable).LinkedPartner = zip.left;
            }
        }

        /// <summary>
        /// Unlinks an IEnumerable of GenericAssignerFunction
        /// </summary>
        /// <param name="assignerFunctions"></param>
        public static void Unlink(this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            // Only the given functions are cleared; a partner outside the sequence still points
            // back at them.
            foreach (var func in assignerFunctions.AllActionLinkable())
            {
                (func as IActionLinkable).LinkedPartner = null;
            }
        }

        /// <summary>
        /// Gets all IActionLinkable in an IEnumerable of GenericAssignerFunction
        /// </summary>
        /// <param name="assignerFunctions"></param>
        /// <returns></returns>
        public static IEnumerable<GenericAssignerFunction> AllActionLinkable(
            this IEnumerable<GenericAssignerFunction> assignerFunctions)
        {
            // This filters by interface, not by ActionLinkableAttribute. The query is lazy, so the
            // source is enumerated when it is used.
            return assignerFunctions.Where(func => func is IActionLinkable);
        }
    }
}
