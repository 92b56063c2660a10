/*
 * Supplies the single trace source, named EnumToSwitch, for adaptor error logging.
 */
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    internal static class EnumToSwitchTrace
    {
        public static SeverityTraceSource Trace { get; } = new SeverityTraceSource("EnumToSwitch");
    }
}
