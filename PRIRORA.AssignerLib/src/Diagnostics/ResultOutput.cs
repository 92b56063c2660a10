using System.Collections.Generic;

namespace PRIRORA.AssignerLib.Diagnostics
{
    public static class ResultOutput
    {
        /// <summary>
        /// Narrows a listing down to the entries a command's options ask for.
        /// </summary>
        public delegate IEnumerable<T> Filter<T>(IEnumerable<T> all);
    }
}
