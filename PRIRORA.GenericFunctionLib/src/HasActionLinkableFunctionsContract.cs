/*
 * Provides an abstract IHasActionLinkableFunctions implementation whose ActionLinkableFunctions
 * sequence is always empty.
 */
using System.Collections.Generic;

namespace PRIRORA.GenericFunctionLib
{
    internal abstract class HasActionLinkableFunctionsContract : IHasActionLinkableFunctions
    {
        /// <summary>
        /// Passed to LinkWith or Unlink, this empty sequence links or unlinks no functions.
        /// </summary>
        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions => System.Linq.Enumerable.Empty<GenericAssignerFunction>();
    }
}
