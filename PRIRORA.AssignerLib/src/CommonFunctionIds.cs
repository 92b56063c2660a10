using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Common function ids that we define in Assigner.
    /// </summary>
    public static class CommonFunctionIds
    {
        /// <summary>
        /// Singular, regular 0, index 0: this is the identity other code compares against for the
        /// shared no-function.
        /// </summary>
        public static readonly FunctionId NoFunctionId = new FunctionId("No Function", AssignerRegularity.Singular, 0, 0);
    }
}
