/*
 * Constructor that takes a FunctionId: it builds the base as a switch with invalid input, output
 * and units in the given base colour, and keeps the adaptor, the reject threshold in milliseconds
 * and the legends.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    public partial class DoublePressRejectSwitch
    {
        private partial class DoublePressRejectSwitchFunction
        {
            public DoublePressRejectSwitchFunction(FunctionId functionId, DoublePressRejectSwitch adaptor, ulong pressRejectThresholdMs,
                ValueEventArgs initialValue, LedColourType baseColour, string[] legends)
                : base(functionId, DisplayAs.Switch, initialValue, InputValidity.Invalid, OutputValidity.Invalid, DisplayUnits.Invalid, baseColour, true)
            {
                m_adaptor = adaptor;
                m_pressRejectThresholdMs = pressRejectThresholdMs;
                AddLegends(legends);
            }
        }
    }
}
