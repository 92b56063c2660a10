/*
 * Exposes the assigner functions an object offers for action linking.
 */
using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    public interface IHasActionLinkableFunctions
    {
        IEnumerable<GenericAssignerFunction> ActionLinkableFunctions { get; }
    }
}
