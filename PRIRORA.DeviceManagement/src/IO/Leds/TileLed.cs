/*
 * Holds the state of one tile LED: colours, status, brightness percentages and backlit mode. Each
 * setter takes the per-LED lock, ignores a value equal to the current one, stores it and calls the
 * matching protected send hook. Subclasses override those hooks to build tile messages. Resend
 * forces every hook so the tile can be brought back in line with the stored state. Test and lock
 * mode are handed to an optional assigner output handler.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement.IO.OutputHandlers;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement.IO.Leds
{
	public abstract class TileLed : TileOutput, ILed
	{
	    private const float DefaultMainBrightnessPercentage = 100.0f;
        private const float DefaultAltBrightnessPercentage = 0.0f;

        private static SeverityTraceSource s_trace = new SeverityTraceSource("TileLed", SourceLevels.Warning);

		/// <summary>
		/// The numbers are the state bytes sent to the tile: Off 0, On 1, Flash 2, FlashFast 3,
		/// Pulse 4, PulseFast 5.
		/// </summary>
		public enum TileLedState:byte
		{
			TileLedOff = 0,
			TileLedOn,
			TileLedFlash,
			TileLedFlashFast,       
			TileLedPulse,
			TileLedPulseFast        
		}

	    private LedColourType m_mainColour;
	    private LedColourType m_altColour;
	    private LedColourType m_baseColour;
		private LedStatus m_ledStatus;
        /// <summary>
        /// Nullable, so the first assignment, even false, differs from the unset value and sends
        /// the backlight state; reads treat unset as false.
        /// </summary>
        private bool? m_displayAsBacklit;

        private double m_mainBrightnessPercentage;
        private double m_altBrightnessPercentage;

	    protected abstract void SendLedStatus(bool forceSend = false);

        protected LedAssignerOutputHandler AssignerOutputHandler { get; private set; }

        /// <summary>
        /// New LEDs start Off with default colours, main brightness 100 and alternate brightness 0.
        /// Nothing is sent until a setter changes a value or Resend is called.
        /// </summary>
        protected TileLed(PriroraDevice tile, int num)
            : base(tile, num)
        {
            m_mainColour = m_altColour = m_baseColour = default(LedColourType);
            m_ledStatus = LedStatus.Off;
            m_mainBrightnessPercentage = DefaultMainBrightnessPercentage;
            m_altBrightnessPercentage = DefaultAltBrightnessPercentage;
        }

        private bool IsAssignerOutputHandlerValid()
        {
            return AssignerOutputHandler != null;
        }

        public virtual void SetAssignerOutputHandler(LedAssignerOutputHandler ledHandler)
        {
            AssignerOutputHandler = ledHandler;
        }

        #region ILed
        /// <summary>
        /// Ignored until SetAssignerOutputHandler has supplied a handler; the same holds for
        /// SetLockMode.
        /// </summary>
        public void SetTestMode(bool inTestmode)
        {
            if (IsAssignerOutputHandlerValid())
            {
                AssignerOutputHandler.InTestMode = inTestmode;
            }
        }

        public void SetLockMode(bool inLockMode)
        {
            if (IsAssignerOutputHandlerValid())
            {
                AssignerOutputHandler.InLockMode = inLockMode;
            }
        }

        public bool DisplayAsBacklit
        {
            get => m_displayAsBacklit ?? false;
            set
            {
                lock (m_lockObject)
                {
                    if (value != m_displayAsBacklit)
                    {
                        m_displayAsBacklit = value;
                        SendBacklightState();
                    }
                }
            }
        }

        public LedColourType MainColour
        {
            get => m_mainColour;
            set
            {
                lock(m_lockObject)
                {
                    if (value != m_mainColour)
                    {
                        m_mainColour = value;
                        SendMainColour();
                    }
                }
            }
        }

        /// <summary>
        /// Out-of-range values are logged as warnings and limited, so 150 becomes 100 and -5
        /// becomes 0. The clamped value is the one compared, so setting 150 when already at 100
        /// sends nothing.
        /// </summary>
        private double ClampBrightnessPercentage(double percentage)
        {
            if (percentage > 100.0f)
            {
                s_trace.TraceEvent(TraceEventType.Warning, default(int),
                    $"TileLed trying to set percentage {percentage}. Limiting to 100");
                percentage = 100.0f;
            }

            if (percentage < 0.0f)
            {
                s_trace.TraceEvent(TraceEventType.Warning, default(int),
                    $"TileLed trying to set percentage {percentage}. Limiting to 0");
                percentage = 0.0f;
            }

            return percentage;
        }

        public double MainBrightnessPercentage
        {
            get => m_mainBrightnessPercentage;
            set
            {
                // Clamping runs before the lock because it reads no shared state.
                var percentage = ClampBrightnessPercentage(value);

                lock (m_lockObject)
                {
                    if (percentage != m_mainBrightnessPercentage)
                    {
                        m_mainBrightnessPercentage = percentage;
                        SendMainBrightness();
                    }
                }
            }
        }
 
        public LedColourType AltColour
        {
            get => m_altColour;
            set
            {
                lock(m_lockObject)
                {
                    if (value != m_altColour)
                    {
                        m_altColour = value;
                        SendAltColour();
                    }
                }
            }
        }
        
        public LedColourType BaseColour
        {
            get => m_baseColour;
            set
            {
                lock(m_lockObject)
                {
                    if (value != m_baseColour)
                    {
                        m_baseColour = value;
                        SendBaseColour();
                    }
                }
            }
        }

        public abstract bool SupportsVariableBrightness { get; }
        
        public double AltBrightnessPercentage
        {
            get => m_altBrightnessPercentage;
            set
            {
                var percentage = ClampBrightnessPercentage(value);

                lock (m_lockObject)
                {
                    if (percentage != m_altBrightnessPercentage)
                    {
                        m_altBrightnessPercentage = percentage;
                        SendAltBrightness();
                    }
                }
            }
        }
        
        public LedStatus LedStatus
        {
            get => m_ledStatus;
            set
            {
                lock(m_lockObject)
                {
                    if (value != m_ledStatus)
                    {
                        m_ledStatus = value;
                        SendLedStatus();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Every hook is forced, so subclasses resend even values that match their last-sent
        /// caches.
        /// </summary>
        public override void Resend()
        {
            lock (m_lockObject)
            {
                SendMainColour(true);
                SendAltColour(true);
                SendMainBrightness(true);
                SendAltBrightness(true);
                SendLedStatus(true);
                SendBacklightState(true);
            }
        }

        /// <summary>
        /// DimOn, like any status not listed below, falls to the default branch, where it is sent
        /// as Off and traced as an error. The LED classes here convert DimOn to On before calling.
        /// </summary>
        public static byte GetTileLedValueFromLedStatus(LedStatus status)
        {
            byte ledValue;
            switch (status)
            {
                case LedStatus.Off:
                    ledValue = (byte) TileLedState.TileLedOff;
                    break;
                case LedStatus.On:
                    ledValue = (byte) TileLedState.TileLedOn;
                    break;
                case LedStatus.Flash:
                    ledValue = (byte)TileLedState.TileLedFlash;
                    break;
                case LedStatus.FlashFast:
                    ledValue = (byte)TileLedState.TileLedFlashFast;
                    break;
                case LedStatus.Pulse:
                    ledValue = (byte)TileLedState.TileLedPulse;
                    break;
                case LedStatus.PulseFast:
                    ledValue = (byte)TileLedState.TileLedPulseFast;
                    break;
                default:
                    ledValue = (byte) TileLedState.TileLedOff;
                    s_trace.TraceEvent(TraceEventType.Error,
                        "GetLedValueFromLedStatus called with unsupported LedStatus {0}", status);
                    break;
            }

            return ledValue;
        }

        /// <summary>
        /// These defaults do nothing. Changing a setting whose hook a subclass does not override
        /// therefore only updates the stored value, while SendLedStatus must always be supplied.
        /// </summary>
        protected virtual void SendBacklightState(bool forceSend = false) { }
        protected virtual void SendMainColour(bool forceSend = false) { }
        protected virtual void SendAltColour(bool forceSend = false) { }
        protected virtual void SendBaseColour(bool forceSend = false) { }
        protected virtual void SendMainBrightness(bool forceSend = false) { }
        protected virtual void SendAltBrightness(bool forceSend = false) { }
    }
}
