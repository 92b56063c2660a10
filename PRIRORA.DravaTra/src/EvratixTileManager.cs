using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement;
using Options;
using PRIRORA.NetworkTypes;
using PRIRORA.NorsaRo;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PriroraDeviceProtocol = PRIRORA.ValdaRio.PriroraDeviceProtocol;
using PriroraConnection = PRIRORA.ValdaRio.PriroraConnection;
using System.Diagnostics;

namespace PRIRORA.DravaTra
{
	/// <summary>Class to manage Dravatra</summary>
	public abstract class EvratixTileManager : PriroraDeviceManager, IManagesKeyboardEmulation, IManagesMouseEmulator, IManagesMediaKeysEmulator
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EvratixTileManager", SourceLevels.Information);

		protected EvratixTileManager()
			: base(30, false)
		{
			// The soak-mode fader move counter is created before any tile can be detected.
			TestFaderAndMetersFunction.CreateSoakModeFaderMoveCountFunction();

			// Default to 25% intensity to match Logiplane intensity scaling to previous (Explorer) intensity range
			// Matches earlier-set resting screen and surface intensity for tile
			SurfaceIntensityPercentage = 25;
		}

		/// <summary>Check if the Evratix type id is supported</summary>
		/// <param name="pendingTileTypeId">The tile type id</param>
		/// <returns>True if the tile type is supported, False if not</returns>
		protected abstract bool IsSupportedTileId(int pendingTileTypeId);

		/// <summary>Returns the correct tile type for the provided (usually off the wire, dynamic) tile type id</summary>
		public abstract TileType TileTypeIdToTileType(int tileTypeId);

		/// <summary>Gets the devices of a provided type (if there are any)</summary>
		public abstract List<PriroraDevice> GetDevicesOfType(TileType tileType);

		/// <summary>Create and return a tile for the provided tile type</summary>
		protected abstract EvratixTile CreateTileForTileType(TileType tileType);

		private const uint EvratixBaudRate = 115200;
		private const uint EvratixReadTimeoutMs = 10000;
		private const uint EvratixWriteTimeoutMs = 10000;

		protected override void AddTerminalCommands(CmdLevel level)
		{
			base.AddTerminalCommands(level);
			level.AddCmd(new Cmd("SetBrightnessPercentage", "Sets the brightness percentage", SetTileBrightness,
				new MandatoryArgument("BrightnessPercentage", "A percentage to set the tile brightness")));
			level.AddCmd(new Cmd("GetInfo", "Gets information about a particular tile", GetInfo,
				new MandatoryArgument("Tile Id", "Base 10 integer to represent the device Tile ID"),
				new MandatoryArgument("Tile Index", "A zero-based integer for the tile index in the collection of tiles of a given Tile ID.")));
			level.AddCmd(new Cmd("Serial", "Sets device serial information on a tile, if supported", SetSerial,
				new MandatoryArgument("Tile Id", "Base 10 integer to represent the device Tile ID"),
				new MandatoryArgument("Tile Index", "A zero-based integer for the tile index in the collection of tiles of a given Tile ID."),
				new MandatoryArgument("serial", "The serial to write to the tile")));
		}

		private PriroraDevice m_latestHidKeyboardEmulationPriroraDevice = null;
		private PriroraDevice m_latestHidMouseEmulationPriroraDevice = null;
		private PriroraDevice m_latestHidMediaKeyEmulationPriroraDevice = null;

		/// <summary>
		/// Look for the latest device used. If it's still connected return that. Otherwise come up with the
		/// first connected device and save it as the latest device used.
		/// </summary>
		private T GetPriroraDeviceToUse<T>(ref PriroraDevice latestDeviceUsed) where T : class
		{
			// The last device used is kept while it stays connected, so emulated input keeps going
			// to the same tile. A stale, disconnected or wrong-type device is replaced by the
			// first connected match, and the field is set to null when there is none.
			if ((latestDeviceUsed != null) && (latestDeviceUsed.IsConnected))
			{
				if (latestDeviceUsed is T)
				{
					return latestDeviceUsed as T;
				}
			}

			latestDeviceUsed = Devices().Where(curDevice => curDevice.IsConnected && curDevice is T).FirstOrDefault();

			return latestDeviceUsed as T;
		}

		/// <summary>
		/// Look for the device with the specified TileId. If it isn't connected or isn't of type T
		/// then return null, otherwise return it.
		/// </summary>
		private T GetSpecificPriroraDevice<T>(int tileId) where T : class
		{
			return Devices().Where(curDevice => curDevice.IsConnected && curDevice is T && curDevice.TileId == tileId).FirstOrDefault() as T;
		}

		#region IManagesKeyboardEmulation

		void IManagesKeyboardEmulation.SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo, int? tileId)
		{
			s_trace.TraceEvent(TraceEventType.Verbose, 0, "SendKeyStateToDevice sending {0} via {1}", keyCombo, tileId.HasValue ? string.Format("TileId 0x{0:X4}", tileId) : "appropriate tile");

			// With an explicit tile ID the sticky last-used device is neither consulted nor
			// updated.
			IEmulatesHidKeyboard priroraDev = tileId.HasValue ? GetSpecificPriroraDevice<IEmulatesHidKeyboard>(tileId.Value) : GetPriroraDeviceToUse<IEmulatesHidKeyboard>(ref m_latestHidKeyboardEmulationPriroraDevice);

			if (priroraDev == null)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, tileId.HasValue ? string.Format("No device with TileId 0x{0:X4} connected and capable of sending keyboard messages", tileId) : "No device connected capable of sending keyboard messages");
				return;
			}

			priroraDev.SendKeyStateToDevice(keyCombo);
		}

		#endregion

		#region IManagesMouseEmulator

		void IManagesMouseEmulator.SendMouseStateToDevice(PriroraDeviceMouseState mouseState)
		{
			s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("SendMouseStateToDevice sending {0}", mouseState));

			IEmulatesHidMouse priroraDev = GetPriroraDeviceToUse<IEmulatesHidMouse>(ref m_latestHidMouseEmulationPriroraDevice);

			if (priroraDev == null)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, "No device connected capable of sending mouse messages");
				return;
			}

			priroraDev.SendMouseStateToDevice(mouseState);
		}

		#endregion

		#region IManagesMediaKeysEmulation

		void IManagesMediaKeysEmulator.SendMediaKeyToDevice(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport)
		{
			s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("SendMediaKeyToDevice sending volume: {0}, Transport: {1}", mkVolume, mkTransport));

			IEmulatesMediaKeys emulatesMediaKeys = GetPriroraDeviceToUse<IEmulatesMediaKeys>(ref m_latestHidMediaKeyEmulationPriroraDevice);

			if (emulatesMediaKeys == null)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, "No device connected capable of sending media key messages");
				return;
			}

			emulatesMediaKeys.SendMediaKeyToDevice(mkVolume, mkTransport);
		}

		#endregion

		/// <summary>
		/// Registers to be called for each USB device we discover. Can add more device types
		/// here from other vendors.
		/// </summary>
		protected override void RegisterForDevices()
		{
			PriroraDeviceDetector.RegisterForDeviceInfo("PRIRORA Control I/F", DeviceDetectedCallback);
		}

		/// <summary>
		/// Device discovery callback. Attempts to connect and identify the device and create whatever that device is.
		/// </summary>
		/// <param name="priroraDevice">The PRIRORA device found</param>
		private void DeviceDetectedCallback(PriroraDeviceCommunication priroraDevice)
		{
			string devIdentifier = priroraDevice.Identifier;

			if (IsKnownNonPriroraDevice(devIdentifier))
			{
				s_trace.TraceEvent(TraceEventType.Verbose, 0, "DeviceDetectedCallback: Not adding tile " + devIdentifier + " because known to be not Prirora device");
				return;
			}

			if (IsFirmwareBeingUpdated())
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, "DeviceDetectedCallback: Not adding tile " + devIdentifier + " because firmware update is in progress");
				return;
			}

			try
			{
				// See if this device is already pending, or has been added before
				if (IsDevicePending(devIdentifier) || GetTileByDeviceIdentifier(devIdentifier) != null)
				{
					return;
				}

				PendingTileData pendingTileData = OpenTile(priroraDevice);

				if (pendingTileData == null)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "DeviceDetectedCallback: Failed to open tile " + devIdentifier);
					return;
				}

				if (!IsSupportedTileId(pendingTileData.Id))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("DeviceDetectedCallback: Tile {0} with Id {1} is not supported", devIdentifier, pendingTileData.Id));
					// Remembering the identifier as non-PRIRORA makes later detections of the same
					// device return early, without reopening or querying it.
					AddToNonPriroraDevices(devIdentifier);
					pendingTileData.Connection.Close();
					return;
				}

				CreateTile(pendingTileData);
			}
			catch (Exception exc)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("DeviceDetectedCallback: Exception: {0}", exc));
				// Exceptions are logged and swallowed unless the process is configured to
				// terminate on unhandled exceptions.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Determine whether the tile manager has created tiles up to the maximum number it can have, given its numbers of tile IDs
		/// </summary>
		/// <param name="tileType">The tile type of interest</param>
		/// <returns></returns>
		private bool HasAlreadyCreatedMaximumNumberOfTiles(TileType tileType)
		{
			// GetDevicesOfType must not return null here, or this throws.
			// GetTileWithoutConnection, by contrast, tolerates null.
			int numExistingOfSameTileType = GetDevicesOfType(tileType).Count; // Note this implies null != GetDevicesOfType(tileType)
			switch (tileType)
			{
				case TileType.PRIRORA12V2:
				{
					return numExistingOfSameTileType >= AssignerRegularityHelper.NumRegulars(Diagnostics.Constants.limitTile1Count);
				}
				case TileType.PRIRORA12:
				{
					return numExistingOfSameTileType >= AssignerRegularityHelper.NumRegulars(Diagnostics.Constants.limitTile0Count);
				}
				case TileType.PRIRORA2:
				{
					// When SupportsPrirora12Tile is off, PRIRORA2 falls through to the unknown-type path
					// and returns true, so no PRIRORA2 tile is created.
					if (Options.Options.SupportsPrirora12Tile)
					{
						return numExistingOfSameTileType >= AssignerRegularityHelper.NumRegulars(Diagnostics.Constants.limitTile2Count);
					}
					break;
				}
				case TileType.PRIRORA12V2Mx:
				{
					return numExistingOfSameTileType >= AssignerRegularityHelper.NumRegulars(Diagnostics.Constants.limitTile5Count);
				}
			}
			s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("HasAlreadyCreatedMaximumNumberOfTiles: Unknown tile type {0}", tileType));
			// Unknown types are reported as already at the maximum, so CreateTile refuses to
			// create them rather than creating them without limit.
			return true;
		}

		/// <summary>
		/// Find a tile without a current connection that either matches the provided serial, or the previous
		/// serial of the tile
		/// </summary>
		/// <param name="serial"></param>
		/// <param name="tileType"></param>
		/// <returns></returns>
		protected PriroraDevice GetTileWithoutConnection(string serial, TileType tileType)
		{
			List<PriroraDevice> devices = GetDevicesOfType(tileType);
			if (devices == null)
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Failed to get a list of devices for tile type {0}", tileType));
				return null;
			}

			PriroraDevice tileWithDisconnectedDevice = devices.Find((PriroraDevice dev) =>
			{
				return !dev.IsConnected && (dev.PreviousSerial == serial);
			});

			if (tileWithDisconnectedDevice != null)
			{
				return tileWithDisconnectedDevice;
			}
			return devices.FirstOrDefault(device => !device.IsConnected);
		}

		/// <summary>
		/// Actually create the tile now that we have communicated with it and worked out what sort of thing it is
		/// </summary>
		/// <param name="pendingTileData">Information about the just opened tile</param>
		private void CreateTile(PendingTileData pendingTileData)
		{
			TileType tileType = TileTypeIdToTileType(pendingTileData.Id);

			// Check for an existing disconnected tile that we may not have identified by serial (FTDI returns a 0 length serial if we connect by user name).
			// The only way here to determine that this USB connection is an existing tile (perhaps one used previously in a different port) is that
			// no tile exists with the same serial.
			PriroraDevice existingDevice = GetTileWithoutConnection(pendingTileData.DevIdentifier, tileType);

			EvratixTile tile = existingDevice as EvratixTile;
			if (tile != null)
			{
				// GetTileWithoutConnection only returns disconnected devices, so this branch is
				// normally taken. The else path guards against the device reconnecting between the
				// lookup and this check.
				if (!existingDevice.IsConnected)
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("CreateTile: Reopening closed tile id 0x{0:x4}: previous serial {1}", tile.TileId, tile.PreviousSerial));

					tile.SetTileInitFlags(pendingTileData.InitFlags);
					tile.Connect(pendingTileData.Connection);
					// A reused tile skips DetermineTile, AddDevice, RegisterHibernator and
					// OnTileCreated. It is already in the device list, so only reconnection and
					// re-initialisation are repeated.
					InitTile(tile);

					s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("CreateTile: Reopened closed tile id 0x{0:x4}: previous serial {1} new serial {2}", tile.TileId, tile.PreviousSerial, tile.Serial));

					s_trace.TraceEvent(TraceEventType.Information, 0, "CreateTile: reporting new update list");
					SendUpdateListToFunction();
					SendTileInfoToFunction();
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("CreateTile: Ignoring already opened tile id 0x{0:x4}, serial {1}", tile.TileId, tile.Serial));
				}

				return;
			}

			// The limit is checked only for brand-new tiles, after reuse has been ruled out, so
			// reconnecting a known tile never counts against the maximum. On refusal the open
			// connection is closed here because no tile owns it yet.
			if (HasAlreadyCreatedMaximumNumberOfTiles(tileType))
			{
				s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("CreateTile: Already created the maximum amount of tiles of type {0:x4}.", pendingTileData.Id));
				pendingTileData.Connection.Close();
				return;
			}

			s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("CreateTile: No tile with id 0x{0:x4}, serial {1} exists yet. Creating one...", pendingTileData.Id, pendingTileData.DevIdentifier));

			tile = CreateTileForTileType(tileType);

			if (tile == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("CreateTile: Unable to create new tile with id 0x{0:x4}", pendingTileData.Id));
				// The connection is still owned by the pending data until Connect hands it to a
				// tile, so every early exit must close it.
				pendingTileData.Connection.Close();
				return;
			}

			s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("CreateTile: Created new tile id 0x{0:x4} on {1}", tile.TileId, pendingTileData.DevIdentifier));

			// Order matters: init flags must be set before Connect, and DetermineTile before
			// InitTile, since InitTile reads the flags and the serial when restoring calibration.
			tile.SetTileInitFlags(pendingTileData.InitFlags);
			tile.Connect(pendingTileData.Connection);
			tile.DetermineTile();
			InitTile(tile);

			s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("CreateTile: Connected and initialised tile id 0x{0:x4}, h/w ver {1}, s/w current ver {2}, required ver {3}", new object[] { tile.TileId, tile.CachedHardwareVersion, tile.CurrentSwVersion, tile.RequiredSwVersion }));

			// The tile is added to the device list only after initialisation completes, so the
			// emulation lookups and GetDevicesOfType never see a half-initialised tile.
			AddDevice(tile);
			RegisterHibernator(tile);

			OnTileCreated(tile);

			s_trace.TraceEvent(TraceEventType.Information, 0, "CreateTile: reporting new tile list");
			SendTileInfoToFunction();

			s_trace.TraceEvent(TraceEventType.Information, 0, "CreateTile: reporting new update list");
			SendUpdateListToFunction();
		}

		/// <summary>
		/// Called when a tile has been created
		/// </summary>
		/// <param name="tile">The tile that has been created</param>
		private void InitTile(EvratixTile tile)
		{
			tile.StartCommunicationThreads();
			tile.Resend();

			SetInitialTileParameters(tile);

			// Calibration is skipped only when the tile reports calibration complete, saved
			// calibration data exists for its serial, and applying that data succeeds. Any other
			// combination recalibrates.
			bool needToCalibrate = true;

			// See if flash contains fader savedata. We have to excuse and exclude tiles that do not have fader touch controllers here -
			// FaderTouchCalibrationComplete is false except for PRIRORA 2.
			bool calIsCompleteIfPresent = tile.IsInitFlagsFaderTouchCalibrationComplete();

			// Initialise fader touch calibration parameters by retrieving saved ones from disk

			var savedConfig = TileConfigurationData.GetOrCreateTileConfigFromSerial(tile.Serial);
			// This checks the configuration saved on disk, keyed by serial, not the tile itself.
			// GetOrCreate means a tile with a new serial gets an empty calibration and is
			// recalibrated.
			bool calIsPresentOnTile = savedConfig.FaderCalibration.Any();

			if (calIsCompleteIfPresent && calIsPresentOnTile)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "Attempting to apply existing calibration for tile " + tile.Serial + ".");

				// Attempt to apply the existing calibration values from the hardware
				if (tile.ApplyExistingFaderCalibration(savedConfig.FaderCalibration))
				{
					s_trace.TraceEvent(TraceEventType.Information, 0, "Applied existing calibration for tile " + tile.Serial + ".");
					needToCalibrate = false;
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, "Failed to apply existing calibration for tile " + tile.Serial + ".");
					needToCalibrate = true;
				}
			}

			if (needToCalibrate)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "Attempting to do fader calibration for tile " + tile.Serial + ".");

				const bool PERFORM_FAKE_CAPACITANCE_TEST_IF_NOT_CAL_BY_CAP = true;
				FaderTouchSensitivityMode mode = FaderTouchSensitivityMode.Standard;

				tile.CalibrateFaders(mode, 0, PERFORM_FAKE_CAPACITANCE_TEST_IF_NOT_CAL_BY_CAP);
			}

			// Tile-specific initialisation and the init-complete announcement come last, after
			// calibration has finished or been restored.
			tile.CallTileSpecificInit();
			tile.AnnounceInitComplete();
		}

		/// <summary>
		/// Some common requirements to get a tile to get from freshly inserted, to a useable state. This may be
		/// wrong old legacy stuff (surface intensity being allocated over solaris, rather than now, might be wrong
		/// for instance) Deriving classes should include a call to base.SetInitialParameters() in their overridden versions.
		/// </summary>
		/// <param name="tile">The tile to set initial parameters for</param>
		protected virtual void SetInitialTileParameters(EvratixTile tile)
		{
			PriroraAssert.Assert(tile != null, "SetInitialTileParameters was provided null input.");
			SetTileSurfaceIntensities(tile);
			SetTileScreenIntensities(tile);
			tile.SetFaderMoveThreshold();
			ApplyInitialHibernationState(tile);
		}

		/// <summary>Makes a connection to the tile and if everything works, return the result in a wrapper so it can be added to the tile list</summary>
		/// <remarks>Also used for testing</remarks>
		private PendingTileData OpenTile(PriroraDeviceCommunication priroraDevice)
		{
			string devIdentifier = priroraDevice.Identifier;
			s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTile: Tile " + devIdentifier + " found. Opening...");

			PendingTileData pendingTileData = new PendingTileData();

			pendingTileData.Connection = OpenTileConnectionToDevice(priroraDevice);

			if (pendingTileData.Connection == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTile: OpenTileConnectionToDevice for tile " + devIdentifier + " failed");
				return null;
			}

			s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTile: Connection to tile " + devIdentifier + " now open");

			pendingTileData.Id = PriroraDevice.ReadTileId(pendingTileData.Connection);

			// A tile ID of 0 is treated as a failed read.
			if (pendingTileData.Id == 0)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTile: Failed to read tile " + devIdentifier + " id");
				pendingTileData.Connection.Close();
				return null;
			}

			s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OpenTile: Tile {0} identified with id 0x{1:x4}", devIdentifier, pendingTileData.Id));

			// InitTile fills initFlags by reference. They are copied into the pending data so they
			// can be applied to the tile object after it is created or reused.
			TileInitFlags initFlags = default;
			var initTileRes = PriroraDevice.InitTile(pendingTileData.Connection, ref initFlags);
			if (!initTileRes)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OpenTile: Failed to initialise tile 0x{0:x4} for device {1}", pendingTileData.Id, devIdentifier));
				pendingTileData.Connection.Close();
				return null;
			}

			pendingTileData.SetInitFlags(initFlags);
			s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OpenTile: Tile 0x{0:x4} initialised for device {1}", pendingTileData.Id, devIdentifier));

			// This records when the last tile was successfully opened, not when it was created,
			// since creation may still be refused.
			m_lastTileAddTime = Environment.TickCount;
			return pendingTileData;
		}

		/// <summary>Opens and initialises a connection to the tile</summary>
		private PriroraDeviceProtocol OpenTileConnectionToDevice(PriroraDeviceCommunication priroraDevice)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTileConnectionToDevice: Attempting to open connection to device " + priroraDevice.Identifier + ".");

			PriroraDeviceProtocol protocol = new PriroraDeviceProtocol(priroraDevice);

			protocol.SetDefaultReadTimeoutMs(EvratixReadTimeoutMs);
			protocol.SetDefaultWriteTimeoutMs(EvratixWriteTimeoutMs);
			protocol.SetDefaultBaudRate(EvratixBaudRate);

			if (!protocol.Open())
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTileConnectionToDevice: Failed to open connection to device " + priroraDevice.Identifier + ".");
				// When Open fails, the protocol is both closed and disposed before returning null,
				// so the caller never receives a half-open connection.
				protocol.Close(); // Belt and braces in case partially open vs. partially closed matters
				protocol.Dispose();
				return null;
			}

			s_trace.TraceEvent(TraceEventType.Information, 0, "OpenTileConnectionToDevice: Opened connection to device " + priroraDevice.Identifier + ".");

			// Delay to block until any "connected" and/or "disconnected" messages are received from any device lurking on the
			// 0xFE USB address. It is likely that this occurs once when a device is plugged. This is a compromise: we could
			// probably tweak the USB device identification process to longer block previous users of the address, so as to be
			// clear of such spurious address change reports, by spec a device should not send those messages if plugged when connected
			// to host. However, they do, routinely.

			Thread.Sleep(1000); // Very much a magic number in the way it replaces the unfriendlier fix of longer timeouts in earlier versions.
			// Flush after the settle delay discards any connect/disconnect reports that arrived
			// during the sleep, so GetIsTile reads a clean reply stream. Unlike the other failure
			// paths, this one closes the protocol without disposing it.
			if (!protocol.Flush())
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTileConnectionToDevice: Failed to flush connection to device " + priroraDevice.Identifier + ".");
				protocol.Close();
				return null;
			}

			int getIsTileStart = Environment.TickCount;
			if (!PriroraDevice.GetIsTile(protocol))
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "OpenTileConnectionToDevice: Failed to verify device " + priroraDevice.Identifier + " as tile.");
				protocol.Close();
				protocol.Dispose();
				return null;
			}
			else
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OpenTileConnectionToDevice: Device {0} responded to GetIsTile after {1}mS", priroraDevice.Identifier, (Environment.TickCount - getIsTileStart)));
			}

			return protocol;
		}

		#region PRIRORA Test helpers

		/// <summary>
		/// Simulates a Evratix Tile being connected by using a mixture of test harness provided arguments and the tile
		/// type.
		/// </summary>
		/// <param name="args">The arguments provided to the test harness</param>
		protected void FakeATile(UserArgumentValues args)
		{
			ushort tileTypeId;
			if (args.ArgumentIsPresent("tileTypeId")  && args.GetUshortValueForArgument("tileTypeId", out tileTypeId))
			{
				Console.WriteLine(string.Format("Setting tileTypeId to {0}", tileTypeId));
			}
			else
			{
				Console.WriteLine("No TileTypeId specified or unable to convert tileTypeId into ushort");
				return;
			}

			FakeATileFromArgsAndTypeId(args, tileTypeId);
		}

		protected virtual TestFakeTileConnection GetFakeConnection(string tileSerial, ushort tileTypeId)
		{
			return new TestFakeTileConnection(tileSerial, tileTypeId);
		}

		protected void FakeATileFromArgsAndTypeId(UserArgumentValues args, ushort tileTypeId)
		{
			if (!FetchTileSerialFromArgs(args, out var tileSerial))
			{
				return;
			}

			// The check is against the serial of existing devices, which stops a second fake tile
			// with the same serial from being injected. The fake tile then goes through the same
			// detection path as real hardware.
			if (Devices().FirstOrDefault((PriroraDevice dev) => dev.Serial == tileSerial) != null)
			{
				Console.WriteLine("There is already a connection to a device with serial " + tileSerial);
				return;
			}

			TestFakeTileConnection fakePriroraDevice = GetFakeConnection(tileSerial, tileTypeId); 
			DeviceDetectedCallback(fakePriroraDevice);
		}

		/// <summary>
		/// Sets the screen brightness solution of the tile manager with a given percentage
		/// (left in until all tile managers replaced by this new class)
		/// </summary>
		/// <param name="args"></param>
		protected void SetTileBrightness(UserArgumentValues args)
		{
			if (args.GetInt32ValueForArgument("BrightnessPercentage", out int BrightnessPercentage))
			{
				SetSurfaceIntensity(BrightnessPercentage);
			}
			else
			{
				Console.WriteLine("Missing brightness percentage");
			}
		}

		protected void GetInfo(UserArgumentValues args)
		{
			EvratixTile tile = GetEvratixTileFromArgs(args);

			if (tile != null)
			{
				Console.WriteLine(string.Format("Device Type:[{0}] Serial:[{1}] HW Version:[{2}] Cur FW Version:[{3}] Req FW version:[{4}]", tile.TileId, tile.Serial, tile.CachedHardwareVersion, tile.CurrentSwVersion, tile.RequiredSwVersion));
			}
		}

		protected void SetSerial(UserArgumentValues args)
		{
			EvratixTile tile = GetEvratixTileFromArgs(args);

			if (tile != null && FetchTileSerialFromArgs(args, out var serial))
			{
				tile.SetDeviceSerialString(serial);
			}
		}

		private EvratixTile GetEvratixTileFromArgs(UserArgumentValues args)
		{
			ushort tileId;
			uint index;

			if (args.GetUshortValueForArgument("Tile Id", out tileId) && args.GetUInt32ValueForArgument("Tile Index", out index))
			{
				List<PriroraDevice> devices = Devices().Where(d => d.TileId == tileId).ToList();

				// The index is zero-based within tiles sharing the tile ID, in the order Devices()
				// lists them. For example, with two such tiles, index 1 is valid and index 2 is
				// out of range.
				if (devices.Count > index)
				{
					// The result is null if the device at that index is not a EvratixTile, and
					// callers then do nothing.
					return devices[(int)index] as EvratixTile;
				}
				else
				{
					Console.WriteLine(string.Format("Device index {0} out of range", index));
				}
			}
			else
			{
				Console.WriteLine("Bad device type or index args.");
			}

			return null;
		}

		#endregion
	}
}
