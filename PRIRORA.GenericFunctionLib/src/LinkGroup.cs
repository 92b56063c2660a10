using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Groups actions relating to multiple linked generic functions, allowing
    /// for linking independently on different input connects/origins.
    /// 
    /// See GenericFunciton.InitLinkGroups (which is called in various places), and 
    /// AssignerFunction.LinkID for ways to affect which group/input is being referenced.
    /// </summary>
    public class LinkGroup
    {
        private GenericAssignerFunction m_firstTouchedFunction;
        private readonly HashSet<GenericAssignerFunction> m_linkedFunctions = new HashSet<GenericAssignerFunction>();
        private readonly HashSet<GenericAssignerFunction> m_touchedFunctions = new HashSet<GenericAssignerFunction>();

        /// <summary>
        /// Shared empty result; callers must not add to it, because every group returns this same
        /// instance.
        /// </summary>
        private static readonly List<GenericAssignerFunction> s_emptyGenericAssignerFunctionList = new List<GenericAssignerFunction>();

        private readonly object m_dataLock = new object();
        /// <summary>
        /// A null id means the group acts on every input origin.
        /// </summary>
        private readonly int? m_linkInputOriginId;

        public LinkGroup(int? inputOriginId = null)
        {
            m_linkInputOriginId = inputOriginId;
        }

        public bool LinkSuspended { get; set; } = false;

        public static bool ActOnId(int? linkInputOriginId, int? inputOriginId)
        {
            // An unrestricted group matches every origin, including a null inputOriginId.
            if (linkInputOriginId == null)
            {
                return true;
            }

            return inputOriginId == linkInputOriginId;
        }

        private bool ActOnId(int? inputOriginId)
        {
            return ActOnId(m_linkInputOriginId, inputOriginId);
        }

        /// <summary>
        /// Updated to eliminate the need to pass in the value the function is being modified with.
        /// See GenericAssignerFunction.DisplayValue for an example of why this is good.
        /// </summary>
        /// <param name="inputFunction">The source of the checks, as the function should not be linked to itself</param>
        /// <param name="inputOriginId">Could be used to only target a specific input.</param>
        /// <returns>A list of linked functions, with empty list and null checking by this function to avoid NPEs</returns>
        public List<GenericAssignerFunction> GetLinkedFunctions(GenericAssignerFunction inputFunction, int? inputOriginId)
        {
            PriroraAssert.Assert(inputFunction != null);
            var newStates = s_emptyGenericAssignerFunctionList;

            // The list is returned empty when the origin does not match, when linking is
            // suspended, or when the input function is locked by an earlier touch.
            if (ActOnId(inputOriginId))
            {
                if (!LinkSuspended)
                {
                    if (!FunctionLinkingSuspendedByTouch(inputFunction))
                    {
                        // The copy is taken under the lock, so callers can iterate the result
                        // while other threads change the group.
                        lock (m_dataLock)
                        {
                            newStates = new List<GenericAssignerFunction>(m_linkedFunctions.Count);
                            foreach (var function in m_linkedFunctions)
                            {
                                // The input function and any function locked by touch are skipped,
                                // so a function never drives itself or a held control.
                                if (function == inputFunction || FunctionLinkingSuspendedByTouch(function))
                                    continue;

                                newStates.Add(function);
                            }
                        }
                    }
                }
            }

            PriroraAssert.Assert(newStates != null);
            return newStates;
        }

        /// <summary>
        /// Equivalent to LinkGroup.FirstTouchedFunction != function.IsTouched
        /// However requires a lock on another data variable to avoid corruption
        /// </summary>
        /// <param name="function">Checked function.  If it is touched, and not the 
        /// first touched function, it is considered 'locked' and is unable to
        /// update due to other functions in its LinkGroup.</param>
        /// <returns>Whether the function should not update due to actions by other LinkGroup functions</returns>
        private bool FunctionLinkingSuspendedByTouch(GenericAssignerFunction function)
        {
            var lockOtherFunctionChanges = false;
            // An untouched function is never locked, whatever the group's touch state.
            if (function.GenericFunction.AssignedControlTouched)
            {
                lockOtherFunctionChanges = IsSecondOrSubsequentTouched(function, out var firstFunctionTouched);
            }

            return lockOtherFunctionChanges;
        }

        internal bool IsSecondOrSubsequentTouched(GenericAssignerFunction function, out bool firstFunctionTouched)
        {
            var lockOtherFunctionChanges = false;  // GFs will only lock themselves other functions if they are touched and the bool GF is not the first function touched
            // if nothing is touched in this group at this moment, lockOtherFunctionChanges will stay false, and we can manipulate all the functions in this group (which will touch them too)
            lock (m_dataLock)
            {                                                                             // the whole gf relative offset concept is to be able to preserve the offsets of other
                // A function is locked only when it is touched and another function was touched
                // first; the first-touched function is never locked.
                if (m_touchedFunctions.Count > 0 && m_firstTouchedFunction != function)   // functions in a group by not manipulating diretly the first touched function
                {                                                                         // (or in other words - if you manipuclate a touched bool relative gf, it will move other gfs in that group)
                    lockOtherFunctionChanges = m_touchedFunctions.Contains(function);     // if multiple functions are touched, all but the first one in the group will return 'true'
                    // this means no other gf will be manipulated and if the GF doesn't send back different value than the one we try to set it to, it will refuse to update
                }
                // Reported even when the function is not locked, so callers can tell whether any
                // touch is in progress.
                firstFunctionTouched = m_firstTouchedFunction != null;
            }

            return lockOtherFunctionChanges;
        }

        /// <summary>
        /// Touch state changes are automatically handled by AssignerFunction.TouchedBy
        /// </summary>
        public void SetTouchState(GenericAssignerFunction touchedFunction, bool touched, int? inputOriginId)
        {
            if (ActOnId(inputOriginId))
            {
                lock (m_dataLock)
                {
                    if (touched)
                    {
                        // The first touch is kept until that function is released; later touches
                        // are only added to the set.
                        if (m_firstTouchedFunction == null)
                        {
                            m_firstTouchedFunction = touchedFunction;
                        }

                        m_touchedFunctions.Add(touchedFunction);
                    }
                    else
                    {
                        m_touchedFunctions.Remove(touchedFunction);

                        // When the first-touched function is released, no first is chosen from the
                        // functions still touched.
                        if (m_firstTouchedFunction == touchedFunction)
                        {
                            m_firstTouchedFunction = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the linked function to this group, and updates the new function's group list
        /// </summary>
        public void AddFunction(GenericAssignerFunction newLinkedFunction)
        {
            lock (m_dataLock)
            {
                m_linkedFunctions.Add(newLinkedFunction);

                var touchedBy = newLinkedFunction.TouchedBy();
                // A function already touched when it joins counts as touched, but
                // m_firstTouchedFunction is not set for it.
                if (touchedBy != null && (!m_linkInputOriginId.HasValue || touchedBy.Contains((short)m_linkInputOriginId.Value)))
                {
                    m_touchedFunctions.Add(newLinkedFunction);
                }
            }

            // Called outside the lock, so the function's own group list is updated without holding
            // this group's lock.
            newLinkedFunction.AddLinkGroup(this);
        }

        /// <summary>
        /// Removes the linked function from this group, and updates the new function's group list
        /// </summary>
        public void RemoveFunction(GenericAssignerFunction linkedFunction)
        {
            // The function drops the group before the group drops it, the reverse of AddFunction.
            linkedFunction.RemoveLinkGroup(this);

            lock (m_dataLock)
            {
                m_linkedFunctions.Remove(linkedFunction);
                m_touchedFunctions.Remove(linkedFunction);
                // Clearing the first-touched function stops a removed function from holding the
                // rest of the group locked.
                if (m_firstTouchedFunction == linkedFunction)
                {
                    m_firstTouchedFunction = null;
                }
            }
        }
    }
}
