/*
 * Keeps the single device manager, set up by its constructor, with the tiles that derived classes
 * find after RegisterForDevices and add with AddDevice. One lock guards the tile list, the
 * non-PRIRORA identifiers, the hibernators and the hibernation state, and readers work on copies
 * from Devices(). The "TileManager" console commands find a tile by its serial argument and act on
 * it. The intensity setters clamp and store a percentage, then push it to every tile's LEDs and,
 * for tiles with screens, to their screens. Hibernation switches to Active on any tile input and
 * to Hibernate when a 10-second timer finds the inactivity has reached the timeout, and each
 * registered hibernator is told of the change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.Screen;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Keeps the PRIRORA devices (tiles) the program has found, their surface and screen
    /// intensity, their hibernation after a time without input, test mode, and the "Tile
    /// Information" function that lists them. Its command level is "TileManager".
    /// </summary>
    public abstract class PriroraDeviceManager
    {
        /// <summary>
        /// Used only to log hibernation changes, at Information level.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraDeviceManager", SourceLevels.Information);

        /// <summary>
        /// Guards m_devices, m_nonPriroraDevices, m_hibernators and m_hibernationState, so all of
        /// them change one thread at a time.
        /// </summary>
        private readonly object m_devicesLock = new object();
        private readonly List<PriroraDevice> m_devices = new List<PriroraDevice>();
        /// <summary>
        /// A HashSet, so adding an identifier twice keeps it once.
        /// </summary>
        private readonly HashSet<string> m_nonPriroraDevices = new HashSet<string>();
        /// <summary>
        /// Told of every hibernation change; SetHibernationState copies this list under the lock
        /// and calls each entry.
        /// </summary>
        private readonly List<IHibernates> m_hibernators = new List<IHibernates>();
        private readonly TileInformationAssignerFunction m_tileInfoFunction;
        private readonly TileInformationAssignerFunction m_tileUpdateListFunction;
        private readonly TimeSpan m_hibernationTimeout;
        /// <summary>
        /// Null when the options don't support surface hibernation; held in a field so the timer
        /// stays referenced for the manager's life.
        /// </summary>
        private readonly Timer m_hibernationTimer;
        /// <summary>
        /// Changed only in SetHibernationState, which ignores a request for the state already held.
        /// </summary>
        private HibernationState m_hibernationState;

        /// <summary>
        /// When the last tile was opened (Environment.TickCount).
        /// </summary>
        protected int m_lastTileAddTime;

        /// <summary>
        /// Set once, by the constructor, which asserts that it was still null.
        /// </summary>
        public static PriroraDeviceManager Instance { get; private set; }

        /// <summary>
        /// The colour of backlit LEDs.
        /// </summary>
        public static Rgb BacklightColourRgb { get; set; } = BacklightColour.White.ToTileRgb();

        /// <summary>
        /// Tiles hibernate after hibernationTimeoutMinutes without input from any tile (when the
        /// options support it) and wake at the next input; startHibernated makes new tiles start
        /// hibernating.
        /// </summary>
        protected PriroraDeviceManager(int hibernationTimeoutMinutes, bool startHibernated)
        {
            PriroraAssert.Assert(Instance == null, "Only one PriroraDeviceManager may be created");
            Instance = this;
            // For example 5 minutes gives 00:05:00, which CheckInactivity compares with the time
            // since the last input.
            m_hibernationTimeout = TimeSpan.FromMinutes(hibernationTimeoutMinutes);
            m_hibernationState = startHibernated ? HibernationState.Hibernate : HibernationState.Active;

            m_tileInfoFunction = new TileInformationAssignerFunction("Tile Information", AssignerRegularity.Interpreted, 0, 0);
            m_tileUpdateListFunction = new TileInformationAssignerFunction("Tile Update List", AssignerRegularity.Interpreted, 0, 0);

            if (Options.Options.SupportsSurfaceHibernation)
            {
                // Each input asks for Active; while already active the request returns at once, so
                // repeated input costs little.
                TileInput.InputInactivityCounter.InputReceived += (sender, e) => SetHibernationState(HibernationState.Active);
                // First check after 10 s, then every 10 s, so hibernation starts up to about 10 s
                // after the timeout passes: with a 5-minute timeout, at most about 5:10 after the
                // last input.
                m_hibernationTimer = new Timer(CheckInactivity, null, 10000, 10000);
            }

            // AddTerminalCommands is virtual, so a derived class can add commands to the same
            // level.
            AddTerminalCommands(Singleton<Interp>.Instance.FindOrAddLevel("TileManager", "Tile manager commands"));
            // Runs last, so the functions, lists and hibernation state exist before any device is
            // reported; it runs before any derived constructor body.
            RegisterForDevices();
        }

        /// <summary>
        /// Registers with the device detector for the devices this manager takes.
        /// </summary>
        protected abstract void RegisterForDevices();

        protected virtual void AddTerminalCommands(CmdLevel level)
        {
            // Commands with a "serial" argument find their tile through GetDeviceFromArgs, which
            // prints why when none is found.
            level.AddCmd(new Cmd("List", "Lists the tiles", ListDevices));
            level.AddCmd(new Cmd("CalibrateFaders", "Calibrates the faders of a tile", CalibrateFadersCmd,
                new MandatoryArgument("serial", "The serial of the tile")));
            level.AddCmd(new Cmd("UpdateFirmware", "Sends a tile the firmware in the TileFirmware folder", UpdateFirmwareCmd,
                new MandatoryArgument("serial", "The serial of the tile")));
            level.AddCmd(new Cmd("Lock", "Locks (t) or unlocks (f) a tile's controls", LockCmd,
                new MandatoryArgument("serial", "The serial of the tile"), new MandatoryArgument("locked", "t or f")));
        }

        #region Devices

        /// <summary>
        /// Returns a copy made under the lock, so callers can iterate while other threads add
        /// devices, and changing the copy leaves the manager's list alone.
        /// </summary>
        public List<PriroraDevice> Devices()
        {
            lock (m_devicesLock)
            {
                return m_devices.ToList();
            }
        }

        /// <summary>
        /// There is no duplicate check, so adding the same device twice lists it twice; the Tile
        /// Information function is not refreshed here.
        /// </summary>
        protected void AddDevice(PriroraDevice device)
        {
            lock (m_devicesLock)
            {
                m_devices.Add(device);
            }
        }

        protected virtual void OnTileCreated(PriroraDevice device)
        {
        }

        /// <summary>
        /// The connected device on the device (USB) with this identifier.
        /// </summary>
        protected PriroraDevice GetTileByDeviceIdentifier(string devIdentifier)
        {
            // Disconnected devices with the same serial are skipped; null when no connected device
            // matches.
            return Devices().FirstOrDefault(device => device.IsConnected && device.Serial == devIdentifier);
        }

        protected bool IsDevicePending(string devIdentifier)
        {
            return PendingTileData.IsPending(devIdentifier);
        }

        protected bool IsKnownNonPriroraDevice(string devIdentifier)
        {
            lock (m_devicesLock)
            {
                return m_nonPriroraDevices.Contains(devIdentifier);
            }
        }

        protected void AddToNonPriroraDevices(string devIdentifier)
        {
            lock (m_devicesLock)
            {
                m_nonPriroraDevices.Add(devIdentifier);
            }
        }

        protected bool IsFirmwareBeingUpdated()
        {
            // Counts every known device, connected or not.
            return Devices().Any(device => device.IsFirmwareBeingUpdated);
        }

        internal void OnDeviceDisconnected(PriroraDevice device)
        {
            // Rebuilds the list from the current devices, so the disconnected one drops out once
            // its IsConnected is false.
            SendTileInfoToFunction();
        }

        /// <summary>
        /// The "Tile Information" function shows the connected tiles.
        /// </summary>
        protected void SendTileInfoToFunction()
        {
            var tiles = Devices().Where(device => device.IsConnected).Select(device => device.GetTileValueEventArgs());
            m_tileInfoFunction.SendToDisplays(new TileListValueEventArgs(tiles));
        }

        /// <summary>
        /// The "Tile Update List" function shows the connected tiles whose firmware differs from
        /// the firmware file for them.
        /// </summary>
        protected void SendUpdateListToFunction()
        {
            // A required version of 0 never lists a tile; otherwise any difference lists it, for
            // example required 12 with current 11.
            var tiles = Devices().Where(device => device.IsConnected && device.RequiredSwVersion != 0 && device.RequiredSwVersion != device.CurrentSwVersion)
                .Select(device => device.GetTileValueEventArgs());
            m_tileUpdateListFunction.SendToDisplays(new TileListValueEventArgs(tiles));
        }

        /// <summary>
        /// The tile serial given as the command's "serial" argument.
        /// </summary>
        protected bool FetchTileSerialFromArgs(UserArgumentValues args, out string tileSerial)
        {
            // A serial that is empty or only whitespace counts as missing: a message is printed
            // and false returned.
            if (args.GetValueForArgument("serial", out tileSerial) && !string.IsNullOrWhiteSpace(tileSerial))
            {
                return true;
            }

            Console.WriteLine("No tile serial specified");
            return false;
        }

        private PriroraDevice GetDeviceFromArgs(UserArgumentValues args)
        {
            if (!FetchTileSerialFromArgs(args, out var serial))
            {
                return null;
            }

            // Unlike GetTileByDeviceIdentifier, a disconnected tile matches too; the first one
            // with that serial wins.
            var device = Devices().FirstOrDefault(d => d.Serial == serial);
            if (device == null)
            {
                Console.WriteLine("No tile with serial " + serial);
            }
            return device;
        }

        private void ListDevices()
        {
            foreach (var device in Devices())
            {
                Console.WriteLine(device);
            }
        }

        private void CalibrateFadersCmd(UserArgumentValues args)
        {
            // Nothing happens when no tile was found.
            GetDeviceFromArgs(args)?.CalibrateFaders(FaderTouchSensitivityMode.Standard);
        }

        private void LockCmd(UserArgumentValues args)
        {
            var device = GetDeviceFromArgs(args);
            // If "locked" can't be read as a boolean, nothing is changed and nothing is printed.
            if (device != null && args.GetBoolValueForArgument("locked", out var locked))
            {
                device.SetLockMode(locked);
            }
        }

        private void UpdateFirmwareCmd(UserArgumentValues args)
        {
            var device = GetDeviceFromArgs(args);
            if (device != null)
            {
                // The command waits for UpdateFirmware to return, then refreshes the update list
                // whether it succeeded or not.
                Console.WriteLine(device.UpdateFirmware() ? "Firmware updated" : "Firmware update failed");
                SendUpdateListToFunction();
            }
        }

        #endregion

        #region Intensity

        /// <summary>
        /// The LED intensity of every tile, in percent.
        /// </summary>
        public int SurfaceIntensityPercentage { get; protected set; } = 100;

        public void SetSurfaceIntensity(int percentage)
        {
            // Clamped to 0 to 100, so 150 stores 100 and -5 stores 0; stored first so tiles set up
            // later can read it.
            SurfaceIntensityPercentage = Math.Max(0, Math.Min(100, percentage));
            foreach (var device in Devices())
            {
                SetTileSurfaceIntensities(device);
                SetTileScreenIntensities(device);
            }
        }

        protected void SetTileSurfaceIntensities(PriroraDevice device)
        {
            device.SetSurfaceIntensity(SurfaceIntensityPercentage);
        }

        /// <summary>
        /// Tiles with screens get the same percentage of their screen intensity range.
        /// </summary>
        protected void SetTileScreenIntensities(PriroraDevice device)
        {
            if (device is ITileSetsScreenIntensity screen)
            {
                // For example, min 10 and max 210 at 50 % give 10 + 200 * 50 / 100 = 110; at 33 %
                // they give 10 + 66 = 76, the remainder being dropped.
                var range = screen.MaxScreenIntensity - screen.MinScreenIntensity;
                screen.SetScreenIntensity((ushort)(screen.MinScreenIntensity + range * SurfaceIntensityPercentage / 100));
            }
        }

        #endregion

        #region Test mode and hibernation

        public void EnableTestMode(bool enable)
        {
            foreach (var device in Devices())
            {
                device.SetTestMode(enable);
            }
        }

        protected void RegisterHibernator(IHibernates hibernator)
        {
            lock (m_devicesLock)
            {
                // Registering alone doesn't apply the current state; ApplyInitialHibernationState
                // does that.
                m_hibernators.Add(hibernator);
            }
        }

        protected void ApplyInitialHibernationState(IHibernates hibernator)
        {
            // Gives a new hibernator the state the others already have.
            hibernator.SetHibernation(m_hibernationState);
        }

        private void CheckInactivity(object state)
        {
            // Runs on the timer's thread; while input stays absent, each tick asks for Hibernate
            // again and gets the early return.
            if (TileInput.InputInactivityCounter.InactiveFor >= m_hibernationTimeout)
            {
                SetHibernationState(HibernationState.Hibernate);
            }
        }

        private void SetHibernationState(HibernationState hibernationState)
        {
            List<IHibernates> hibernators;
            lock (m_devicesLock)
            {
                // A repeat request changes nothing and calls no hibernator.
                if (m_hibernationState == hibernationState)
                {
                    return;
                }
                m_hibernationState = hibernationState;
                // Copied under the lock and called after it is released, so hibernators run
                // without holding m_devicesLock.
                hibernators = m_hibernators.ToList();
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Tiles going to {hibernationState}");
            foreach (var hibernator in hibernators)
            {
                hibernator.SetHibernation(hibernationState);
            }
        }

        #endregion
    }
}
