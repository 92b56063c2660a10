using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Converts between a control's position and its function's value, both ways.
    /// </summary>
    public interface ILaw
    {
        /// <summary>
        /// Whether this law is the one for a function prepared with these args.
        /// </summary>
        bool UseMe(PrepareEventArgs prepareEventArgs);

        double ControlToFunction(double controlPosition);

        double FunctionToControl(double functionValue);
    }
}
