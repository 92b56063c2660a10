/*
 * Converts between assigner regulars and DAW (port, channel) pairs. DawPortNumber has one regular
 * per port with channel 0. DawPortChan has DawProtocolHandler.NumPortChannels regulars per port,
 * in port order. Any result outside its valid range is traced, asserted and clamped to the range
 * minimum.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner
{
    public static class DawPortChanMapping
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawPortChanMapping");

        private static readonly HashSet<AssignerRegularity> s_supportedDawControlConsoleRegularities =
            new HashSet<AssignerRegularity>
            {
                AssignerRegularity.DawPortChan,
                AssignerRegularity.DawPortNumber,
            };
        /// <summary>
        /// An extension method, so it can be called as
        /// regularity.IsSupportedDawControlConsoleRegularity().
        /// </summary>
        public static bool IsSupportedDawControlConsoleRegularity(this AssignerRegularity regularity)
        {
            return s_supportedDawControlConsoleRegularities.Contains(regularity);
        }
        /// <summary>
        /// Other regularities are an error, but they still return 1 so that callers never divide by
        /// zero.
        /// </summary>
        public static int GetRegularsPerPort(AssignerRegularity regularity)
        {
            int regularsPerPort;
            switch (regularity)
            {
                case AssignerRegularity.DawPortNumber:
                    regularsPerPort = 1;
                    break;
                case AssignerRegularity.DawPortChan:
                    regularsPerPort = DawProtocolHandler.NumPortChannels;
                    break;
                default:
                    regularsPerPort = 1;
                    s_trace.TraceEvent(TraceEventType.Error,
                        "GetRegularsPerPort called with non-DAW regularity {0}", regularity);
                    PriroraAssert.Assert(false);
                    break;
            }

            return regularsPerPort;
        }

        public static int GetPortNum(AssignerRegularity regularity, int regular)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);
            // For example, with 8 channels per port and both ranges starting at 1, regular 11
            // gives (11 − 1) / 8 + 1 = port 2.
            int portNum = (regular - regularity.Min()) / regularsPerPort + AssignerRegularity.DawPortNumber.Min();

            if (portNum < AssignerRegularity.DawPortNumber.Min() ||
                portNum > AssignerRegularity.DawPortNumber.Max())
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "GetPortNum calculated invalid port number {0} from regularity {1}, regular {2}.",
                    portNum, regularity, regular);
                portNum = AssignerRegularity.DawPortNumber.Min();
                PriroraAssert.Assert(false);
            }

            return portNum;
        }

        public static int GetPortChannel(AssignerRegularity regularity, int regular)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);
            // The same example gives (11 − 1) % 8 = channel 2. For DawPortNumber the channel is
            // always 0. A regular below the minimum gives a negative remainder, which is caught
            // below.
            int portChann = (regular - regularity.Min()) % regularsPerPort;

            if (portChann < 0 ||
                portChann >= regularsPerPort)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "GetPortChannel calculated invalid portChannel {0} from regularity {1}, regular {2}.",
                    portChann, regularity, regular);
                portChann = 0;
                PriroraAssert.Assert(false);
            }

            return portChann;
        }

        public static int GetRegular(AssignerRegularity regularity, int portNum, int portChannel)
        {
            int regularsPerPort = GetRegularsPerPort(regularity);
            // The inverse of the two methods above: port 2, channel 2 gives (2 − 1) * 8 + 2 + 1 =
            // regular 11.
            int regular = (portNum - AssignerRegularity.DawPortNumber.Min()) * regularsPerPort
                          + portChannel + regularity.Min();

            if (regular < regularity.Min() || regular > regularity.Max())
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    "GetRegular calculated invalid regular {0} for {1} from port {2}, portChannel {3}.",
                    regular, regularity, portNum, portChannel);
                regular = regularity.Min();
                PriroraAssert.Assert(false);
            }

            return regular;
        }
    }
}
