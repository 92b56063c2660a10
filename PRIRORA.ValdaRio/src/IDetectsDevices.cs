using System.Collections.Generic;

namespace PRIRORA.ValdaRio
{
    // This provides a generalised mechanism for discovering serial devices. 
    // The various device discovery modules for FTDI, STM32 VCP, etc can 
    // implement this approach and hook into the single device discovery mechanism handles devices closing, opening, and 
    // and also allows callbacks when any device is discovered, or when a device type is discovered.
    //
    // After construction and registration via a call to RegisterDeviceDetector, StartDetection should be called to continuously update 
    // the list of detected devices.

    public interface IDetectsDevices
    {
        /// <summary>
        /// This is the key for the detected-device record, so each registered detector needs its
        /// own value.
        /// </summary>
        string DetectionType { get; }
        bool LibraryIsPresent();
        bool GetLibraryVersion(out string libraryVersion);
        /// <summary>
        /// On false, the detector is skipped for that pass. The returned list is compared with
        /// earlier passes by Identifier.
        /// </summary>
        bool DetectDevices(out List<PriroraDeviceCommunication> devices);
        void WriteDiagnosticsDataToCommandLine();
        void ResetDiagnosticsData();
    }
}
