/*
 * Wires media-key volume control to an IManagesMediaKeysEmulator. The manager builds
 * MediaKeyVolumeScrollAssignerFunctions and passes its own send method as a callback. That class
 * creates volume-up and volume-down switch functions and pairs them into one scroll function
 * through SwitchesToScroll. Each up or down trigger sends the key state followed by a None/None
 * state, a press then a release. There is no queue or thread, so sends run on the caller's thread.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NorsaRo
{
    public class MediaKeysEmulationManager
    {
        #region Construction

        public MediaKeysEmulationManager(IManagesMediaKeysEmulator mediaKeyEmulator)
        {
            // Only the first construction passes this check, because s_instance is set just below.
            PriroraAssert.Assert(s_instance == null,
                "MediaKeysEmulationManager: only a single instance may be created");
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating MediaKeysEmulationManager");
            s_instance = this;

            m_mediaKeyEmulator = mediaKeyEmulator;

            // Built after m_mediaKeyEmulator is assigned, since the callbacks it holds end up in
            // SendMediaKeyVolumeState, which uses that field.
            m_mediaKeyVolumeAssignerFunctions = new MediaKeyVolumeScrollAssignerFunctions(SendMediaKeyVolumeState);
        }

        #endregion

        #region Internal handling

        private void SendMediaKeyVolumeState(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, $"Sending {mkVolume}, Transport {mkTransport}");
            m_mediaKeyEmulator.SendMediaKeyToDevice(mkVolume, mkTransport);
        }

        #endregion

        #region Private data

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MediaKeysEmulationManager",
            SourceLevels.Warning);

        private static MediaKeysEmulationManager s_instance = null;
        private readonly IManagesMediaKeysEmulator m_mediaKeyEmulator;
        private readonly MediaKeyVolumeScrollAssignerFunctions m_mediaKeyVolumeAssignerFunctions;

        #endregion
    }

    internal class MediaKeyVolumeScrollAssignerFunctions
    {
        
        #region Construction

        public MediaKeyVolumeScrollAssignerFunctions(Action<MediaKeysVolume, MediaKeysTransport> sendMediaKeyAction)
        {
            // OnVolumeUp runs when this switch function triggers.
            EventTriggerSwitchAssignerFunction volumeUpAssignerFunction = new EventTriggerSwitchAssignerFunction(
                "MediaKeysVolumeUp",
                AssignerRegularity.Permanent,
                0,
                0,
                s_volumeUpLegends,
                OnVolumeUp);

            EventTriggerSwitchAssignerFunction volumeDownAssignerFunction =
                new EventTriggerSwitchAssignerFunction("MediaKeysVolumeDown",
                    AssignerRegularity.Permanent,
                    0, 
                    0,
                    s_volumeDownLegends,
                    OnVolumeDown);

            // Pairs the two switch functions by their Ids into one scroll-style function with its
            // own name and legends.
            SwitchesToScroll switchesToScroll = new SwitchesToScroll(volumeUpAssignerFunction.Id,
                volumeDownAssignerFunction.Id,
                "MediaKeyVolumeAssignerFunction", 
                s_volumeLegends);

            // OnVolumeUp and OnVolumeDown read this field when they are invoked, not when they are
            // registered.
            m_sendMediaKeyAction = sendMediaKeyAction;
        }

        #endregion
        
        #region Internal handling

        private void OnVolumeUp()
        {
            m_sendMediaKeyAction(MediaKeysVolume.VolumeUp, MediaKeysTransport.None);
            // The None/None state releases the key, so each trigger is a single step rather than a
            // held key.
            m_sendMediaKeyAction(MediaKeysVolume.None, MediaKeysTransport.None);
        }

        private void OnVolumeDown()
        {
            m_sendMediaKeyAction(MediaKeysVolume.VolumeDown, MediaKeysTransport.None);
            m_sendMediaKeyAction(MediaKeysVolume.None, MediaKeysTransport.None);
        }

        #endregion


        #region Private data

        /// <summary>
        /// Each legend array holds a four-character short name followed by a longer one.
        /// </summary>
        private static readonly string[] s_volumeUpLegends = new [] { "MVUp", "Volume Up" };
        private static readonly string[] s_volumeDownLegends = new [] { "MVDw", "Volume Down" };
        private static readonly string[] s_volumeLegends = new [] { "MVol", "Media Keys Volume" };


        private readonly Action<MediaKeysVolume, MediaKeysTransport> m_sendMediaKeyAction;

        #endregion
    }
}
