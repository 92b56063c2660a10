/*
 * Converts between a regular number inside a DAW port regularity and the pair of DAW port number
 * and channel within that port, and back. Port numbers start at DawPort_Outs.Min(). DawPort_Outs
 * has one regular per port, while DawPort_Strips has DawProtocolHandler.NumPortChannels regulars
 * per port. When a result falls outside its valid range, each conversion traces an error,
 * substitutes a fallback value and raises an assertion.
 */
namespace PRIRORA.DawControlAssigner
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    public static class DawPortChanMapping
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawPortChanMapping");

        /// <summary>
        /// Only these two regularities have a per-port layout in GetRegularsPerPort; any other
        /// value reaches its default branch.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_supportedDawControlConsoleRegularities =
            new HashSet<AssignerRegularity> { AssignerRegularity.DawPort_Outs, AssignerRegularity.DawPort_Strips, };

        public static bool IsSupportedDawControlConsoleRegularity(this AssignerRegularity regularity)
        {
            return s_supportedDawControlConsoleRegularities.Contains(regularity);
        }

        public static int GetRegularsPerPort(AssignerRegularity regularity)
        {
            int regularsPerPort;
            switch (regularity)
            {
                case AssignerRegularity.DawPort_Outs:
                    regularsPerPort = 1;
                    break;
                case AssignerRegularity.DawPort_Strips:
                    regularsPerPort = PRIRORA.DawControl.DawProtocolHandler.NumPortChannels;
                    break;
                // A non-DAW regularity is traced and asserted, yet 1 is still returned, so callers
                // that carry on still get a non-zero divisor.
                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0, "GetRegularsPerPort called with non-DAW regularity {0}", regularity);
                    regularsPerPort = 1;
                    PriroraAssert.Assert(false);
                    break;
            }

            return regularsPerPort;
        }

        public static int GetPortNum(AssignerRegularity regularity, int regular)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);
            // The offset from the regularity's first regular, divided by the port width, gives a
            // zero-based port, which is then shifted to start at DawPort_Outs.Min(). For example,
            // if NumPortChannels were 8, DawPort_Strips.Min() 100 and DawPort_Outs.Min() 1,
            // regular 117 gives 17 / 8 + 1 = port 3.
            int portNum = ((regular - regularity.Min()) / regularsPerPort) + AssignerRegularity.DawPort_Outs.Min();
            if ((portNum < AssignerRegularity.DawPort_Outs.Min()) || (portNum > AssignerRegularity.DawPort_Outs.Max()))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetPortNum calculated invalid port number {0} from regularity {1}, regular {2}.", portNum, regularity, regular);
                portNum = AssignerRegularity.DawPort_Outs.Min();
                PriroraAssert.Assert(false);
            }

            return portNum;
        }

        public static int GetPortChannel(AssignerRegularity regularity, int regular)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);
            // The same offset modulo the port width gives the channel; with the example values,
            // regular 117 gives 17 % 8 = channel 1. For DawPort_Outs the width is 1, so the
            // channel is always 0. A regular below regularity.Min() gives a negative remainder,
            // which the check below catches.
            int portChannel = (regular - regularity.Min()) % regularsPerPort;
            if ((portChannel < 0) || (portChannel >= regularsPerPort))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetPortChannel calculated invalid portChannel {0} from regularity {1}, regular {2}.", portChannel, regularity, regular);
                portChannel = 0;
                PriroraAssert.Assert(false);
            }

            return portChannel;
        }

        /// <summary>
        /// Reverse of the above three functions.
        /// </summary>
        /// <param name="regularity"> The regularity of this function. Should be one of DawPort_Outs or DawPort_Strips.</param>
        /// <param name="portNum">The corresponding port number.</param>
        /// <param name="portChannel">The corersponding port channel in the port.</param>
        /// <returns>The regular.</returns>
        public static int GetRegular(AssignerRegularity regularity, int portNum, int portChannel)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);

            // With the example values, port 3 and channel 1 give (3 - 1) * 8 + 1 + 100 = 117. Only
            // the final regular is range-checked, not portChannel on its own.
            int regular = ((portNum - AssignerRegularity.DawPort_Outs.Min()) * regularsPerPort) + portChannel + regularity.Min();
            if ((regular < regularity.Min()) || (regular > regularity.Max()))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetRegular calculated invalid regular {0} for {1} from port {2}, portChannel {3}.", regular, regularity, portNum, portChannel);
                regular = regularity.Min();
                PriroraAssert.Assert(false);
            }

            return regular;
        }
    }
}
