using System.Collections.Generic;
using System.Linq;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.NorsaRo;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The tile's inputs and outputs as its sub-tiles ask for them (each Add... call numbers the
    /// new ones after those already there), the controls kept for fine adjustment, and the
    /// tile-specific initialisation. Each tile type lays out its sub-tiles in its constructor and
    /// assigns their controls to the normal functions, or to the test functions in test mode. The
    /// tile types the keys, mouse and media keys the emulation managers send.
    /// </summary>
    public abstract partial class EvratixTile : IHibernates, IEmulatesHidKeyboard, IEmulatesHidMouse, IEmulatesMediaKeys
    {
        private readonly List<ISupportsFineAdjust> m_fineAdjustables = new List<ISupportsFineAdjust>();

        /// <summary>
        /// Assigns the tile's controls to the test functions while testing, else to their normal
        /// functions.
        /// </summary>
        public abstract void AssignControls(bool testMode);

        /// <summary>
        /// Sub-tile initialisation once the tile is connected and calibrated.
        /// </summary>
        protected abstract IEnumerable<EvratixSubTile> SubTiles { get; }

        internal void StoreForTileFineAdjust(ISupportsFineAdjust fineAdjustable)
        {
            lock (m_controlLockObj)
            {
                m_fineAdjustables.Add(fineAdjustable);
            }
        }

        /// <summary>
        /// Puts every control kept for fine adjustment into or out of fine mode.
        /// </summary>
        public void SetFineAdjust(bool fineMode)
        {
            lock (m_controlLockObj)
            {
                foreach (var fineAdjustable in m_fineAdjustables)
                {
                    fineAdjustable.SetFineMode(fineMode);
                }
            }
        }

        public void CallTileSpecificInit()
        {
            foreach (var subTile in SubTiles)
            {
                subTile.PeformSubTileSpecificInit();
            }
            InitDisplays();
            AssignControls(DeviceManagement.TestMode.Instance.TestModeState != TileTestModeType.Off);
        }

        protected void AddSwitches(int numSwitches)
        {
            lock (m_controlLockObj)
            {
                for (var i = 0; i < numSwitches; i++)
                {
                    m_pushSwitches.Add(new TileInput());
                }
            }
        }

        /// <summary>
        /// Each encoder has a touch input and a delta input.
        /// </summary>
        protected void AddEncoders(int numEncoders)
        {
            lock (m_controlLockObj)
            {
                for (var i = 0; i < numEncoders; i++)
                {
                    m_encoderTouches.Add(new TileInput());
                    m_encoderDeltas.Add(new TileInput());
                }
            }
        }

        /// <summary>
        /// Each motor fader has a position output, a motor enable, a touch input and its
        /// controller (and a backstop switch where the options have backstop PFL).
        /// </summary>
        protected void AddFaders(int numFaders)
        {
            lock (m_controlLockObj)
            {
                for (var i = 0; i < numFaders; i++)
                {
                    var index = m_faderControllers.Count;
                    var positionOutput = new FaderPositionOutput(this, index);
                    var motorEnable = new FaderMotorEnable(this, index);
                    m_faderPositionOutputs.Add(positionOutput);
                    m_faderMotorEnables.Add(motorEnable);
                    m_faderTouches.Add(new TileInput());
                    m_faderControllers.Add(new FaderController(index, positionOutput, motorEnable));
                    if (Options.Options.HasBackstopPfl)
                    {
                        m_faderBackstops.Add(new FaderBackstopSwitchController(this, index));
                    }
                }
            }
        }

        /// <summary>
        /// Single-colour LEDs (segments of displays, LED rings), numbered after those there.
        /// </summary>
        protected void AddMonoLeds(int numLeds)
        {
            lock (m_controlLockObj)
            {
                for (var i = 0; i < numLeds; i++)
                {
                    m_monoLeds.Add(new MonoLed(this, m_monoLeds.Count, true));
                }
            }
        }

        internal MonoLed MonoLedAtIndex(int index)
        {
            return m_monoLeds[index];
        }

        internal int NumMonoLeds => m_monoLeds.Count;

        protected void AddAnalogueMeter(MeterInfo range)
        {
            lock (m_controlLockObj)
            {
                m_analogueMeters.Add(new DeviceManagement.IO.AnalogueMeter.AnalogueMeter(this, m_analogueMeters.Count, range));
            }
        }

        internal DeviceManagement.IO.AnalogueMeter.AnalogueMeter AnalogueMeterAtIndex(int index)
        {
            return m_analogueMeters[index];
        }

        /// <summary>
        /// How many of each the tile has so far: where the next sub-tile's start.
        /// </summary>
        protected int NumSwitches => m_pushSwitches.Count;
        protected int NumRgbLeds => m_rgbLeds.Count;
        protected int NumEncoders => m_encoderDeltas.Count;
        protected int NumFaders => m_faderControllers.Count;
    }
}
