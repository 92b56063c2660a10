using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// An interface for a delegate that can be applied at initialisation to alter a functions validity given that the delegate doesn't neccisarily know
    /// the type of the function.
    /// </summary>
    public interface IAppliesValidity
    {
        void ApplyExternalValidity(bool valid);

        /// <summary>
        /// Null arguments leave that validity unchanged.
        /// </summary>
        void ApplyExternalValidity(InputValidity? inputValidity = default(InputValidity?), OutputValidity? outputValidity = default(OutputValidity?));
    }
}
