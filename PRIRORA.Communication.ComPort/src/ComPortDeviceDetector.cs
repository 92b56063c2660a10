/*
 * Finds serial ports that match the expected bridge device and returns one ComPortCommunication
 * per port. On Windows it filters the library's port descriptions by their description text; on
 * other platforms it scans /dev for tty entries whose path contains a fixed marker. Each detection
 * pass builds a new list, but instances are reused across passes through a dictionary keyed by
 * port name or path. That dictionary is also what the diagnostics output lists.
 */
using PRIRORA.Severity; 
using PRIRORA.ValdaRio; 
using PRIRORA.TalbeVik; 
using System; 
using System.Collections.Generic; 
using System.IO; 
using RJCP.IO.Ports;
using System.Linq;

namespace PRIRORA.Communication.ComPort
{ 
    public class ComPortDeviceDetector : IDetectsDevices
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ComDeviceDetector");
        public string DetectionType => "Com port";
        /// <summary>
        /// Keyed by port name on Windows and by full device path elsewhere; entries are added on
        /// first sighting and never removed.
        /// </summary>
        readonly Dictionary<string, PriroraDeviceCommunication> m_detectedDevices = new Dictionary<string, PriroraDeviceCommunication>();
        
        public bool LibraryIsPresent()
        {
            return true;
        }

        public bool GetLibraryVersion(out string libraryVersion)
        {
          // A temporary, unopened stream is created only to read the library's Version string and
          // is disposed straight away.
          using (var stream = new SerialPortStream())
        {
            libraryVersion = stream.Version;
        }
            
          return true;
        }

        public bool DetectDevices(out List<PriroraDeviceCommunication> devices)
        {
            devices = new List<PriroraDeviceCommunication>();

            PriroraDeviceCommunication comPort;
            if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                foreach (PortDescription port in SerialPortStream.GetPortDescriptions())
                {
                    // These logic flows discriminate via descriptor name rather than "virtual COM port" because
                    // .NET generates the same descriptors (e.g. COM6) for physical and virtual (BT) adapters.
                    if (string.IsNullOrEmpty(port.Description) || 
                        port.Description.StartsWith("Silicon Labs CP210x USB to UART Bridge", StringComparison.Ordinal))
                    {
                        // A port seen in an earlier pass gets its cached instance back, so open
                        // state and settings carry over between passes.
                        if (!m_detectedDevices.TryGetValue(port.Port, out comPort))
                        {
                            comPort = new ComPortCommunication(port.Port, port.Description);
                            m_detectedDevices.Add(port.Port, comPort);
                        }

                        devices.Add(comPort);
                    }
                }
            }
            else // OSX, Linux, etc.
            {
                // Every /dev entry starting with tty is traced; the full path then serves as both
                // the port name and the cache key, with a fixed description.
                foreach (var port in Directory.GetFiles("/dev/", "tty*"))
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "port "+ port);
                    if (port.Contains("SLAB_USBtoUART"))
                    {
                        if (!m_detectedDevices.TryGetValue(port, out comPort))
                        {
                            comPort = new ComPortCommunication(port, "ComDevice");
                            m_detectedDevices.Add(port, comPort);
                        }

                        devices.Add(comPort);
                    }
                }
            }

            // The count covers only ports matched in this pass, not every cached entry.
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Found {devices.Count} {DetectionType} devices");
            return true;
        }

        public void WriteDiagnosticsDataToCommandLine()
        {
            // Lists every port ever cached, including ones missing from the latest pass.
            Console.WriteLine($"Known com ports: {string.Join(", ", m_detectedDevices.Keys)}");
        }

        /// <summary>
        /// The detector keeps no diagnostics counts, so there is nothing to reset.
        /// </summary>
        public void ResetDiagnosticsData()
        {
        }
    }
}
