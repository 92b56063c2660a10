/*
 * Abstract base for a tile device that turns outgoing control data into Tempest protocol messages
 * and turns incoming messages into events on the tile's per-index controls. Outgoing messages are
 * built with TxMessage.Allocate, filled, closed with End(), and then either queued under a string
 * key through QueueForSend or sent straight on a connection. Incoming messages reach
 * HandleTileSpecificMessage, which switches on the code to handlers. Each handler locks
 * m_controlLockObj and forwards the decoded index and value to the switch, encoder or fader lists
 * that the base class holds, dropping any index beyond the list. Firmware updates and
 * SendAndWaitForAcknowledgement read replies from the connection themselves, so they require the
 * communication threads to be stopped. A global brightness level taken from the assigner is stored
 * and mapped to the byte sent in hibernation-state messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Diagnostics.Timing;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.EvratixDisplay;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.NorsaRo;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DravaTra
{
	public abstract partial class EvratixTile : PriroraDevice, IControlsFaderBackstopPfl
	{
		/// <summary>
		/// Minimum level is Warning, so the Verbose traces in the event handlers are normally
		/// filtered; those handlers check ShouldTrace before formatting their strings.
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EvratixTile", SourceLevels.Warning);

        /// <summary>
        /// One image manager is shared by every QuanoVia that AddQuanoVias creates for this tile.
        /// </summary>
        private readonly CyrefenImageManager m_imageManager;
        /// <summary>
        /// Filled only by AddQuanoVias; each display's index is its position in this list.
        /// </summary>
        private readonly List<QuanoVia> m_quanoVias = new List<QuanoVia>();
        /// <summary>
        /// These three counters are each bumped with Interlocked.Increment, which gives every
        /// queued key, mouse or media-key packet its own key (KeyCtrl1, KeyCtrl2, ...) even when
        /// several threads send at once.
        /// </summary>
        private int m_keyboardControlMsgSequenceNumber;
        private int m_mouseControlMsgSequenceNumber;
        private int m_mediaKeyControlMsgSequenceNumber;
		/// <summary>
		/// Active brightness byte for each level: Full 255, High 160, Normal 120, Low 80, Dim 40.
		/// MapBrightnessToHibernation indexes this table directly, so only these five types can be
		/// looked up; any other value makes the indexer throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<GlobalBrightnessType, byte> s_brightnessTypeToByte = new Dictionary<GlobalBrightnessType, byte> { { GlobalBrightnessType.Full, 0xff }, { GlobalBrightnessType.High, 160 }, { GlobalBrightnessType.Normal, 120 }, { GlobalBrightnessType.Low, 80 }, { GlobalBrightnessType.Dim, 40 } };
        /// <summary>
        /// Holds the enum's default value until SetBrightnessType first runs; SetHibernation always
        /// reads the latest stored value.
        /// </summary>
        private GlobalBrightnessType m_globalBrightnessType;
        /// <summary>
        /// Only one handler is held. A later RegisterSpcpDataHandler call replaces the earlier one,
        /// and while this is null, incoming SPCP host data is consumed and dropped.
        /// </summary>
        private Action<RxMessage> m_spcpDataAction;

        protected EvratixTileManager EvratixTileManager
	    {
	        // The as-cast yields null when the device manager is some other PriroraDeviceManager
	        // type.
	        get { return DeviceManager as EvratixTileManager; }
        }

	    protected const string TileFirmwareFolder = "TileFirmware";
        protected const byte MainModuleIndex = 0;
		/// <summary>
		/// Copied into every EvratixTileValueEventArgs by FillTileValueEventArgs.
		/// </summary>
		public int TileRegular { get; protected set; }

		protected TileType m_TileType { get; }

		/// <summary>
		/// The colour scaling factors go straight to the base device. Only when
		/// supportsVariableBrightness is true does the tile listen for global brightness changes.
		/// </summary>
		protected EvratixTile(int tileId, TileType tileType, PriroraDeviceManager tileManager, double defaultRedScalingFactor = 1.0, double defaultGreenScalingFactor = 1.0, double defaultBlueScalingFactor = 1.0, bool supportsVariableBrightness = false)
            : base(tileId, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
		{
            m_TileType = tileType;
            m_imageManager = new CyrefenImageManager(this, 81920u);

            if (supportsVariableBrightness)
		    {
		        // The control name carries the tile id, so each tile gets its own assigner control
		        // bound to the one shared GlobalBrightness function.
		        DisplayIfValidEventAssignerControl dieaControl1 = new DisplayIfValidEventAssignerControl("VariableBrightnessControl.Tile" + tileId, AssignerRegularity.UltraPro, 0, 0);
		        // The handler is attached before AssignById, so it is already in place when the
		        // control is bound.
		        dieaControl1.DisplayIfValidChanged += SetBrightnessType;
		        var globalBrightnessFunctionId = new FunctionId("GlobalBrightness", AssignerRegularity.UltraPro, 0, 0);
		        Assigner.TheAssigner.AssignById(dieaControl1, globalBrightnessFunctionId);
		    }
		}

	    /// <summary>
	    /// Replaces any earlier handler. Pass null to stop forwarding SPCP data.
	    /// </summary>
	    public void RegisterSpcpDataHandler(Action<RxMessage> spcpDataAction)
	    {
	        m_spcpDataAction = spcpDataAction;
	    }

		protected override uint ToVersionNumber(string versionString)
		{
			try
			{
				// The string is parsed as a decimal number in invariant culture and then
				// truncated, so "12.7" gives 12. Parse failures are traced and give 0.
				return (uint)Convert.ToDouble(versionString, CultureInfo.InvariantCulture);
			}
			catch (FormatException e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ToVersionNumber format error: " + e.Message);
				return 0;
			}
			catch (OverflowException oe)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ToVersionNumber overflow error: " + oe.Message);
				return 0;
			}
		}

        /// <summary>
        /// Under the control lock, this replays the last state of every LED, fader position output
        /// and analogue meter, and it re-enables every fader motor.
        /// </summary>
        public override void Resend()
        {
            lock (m_controlLockObj)
            {
                foreach (MonoLed ml in m_monoLeds) ml.Resend();
                foreach (RgbLed rl in m_rgbLeds) rl.Resend();
                foreach (FaderPositionOutput fpo in m_faderPositionOutputs) fpo.Resend();
                foreach (AnalogueMeter am in m_analogueMeters) am.Resend();
                foreach (FaderMotorEnable mc in m_faderMotorEnables) mc.Enable = true;
            }
        }

	    #region Raw message acknowledgement

        /// <summary>
        /// Sends an ack request carrying cmdId and then reads replies directly from the connection
        /// until an ack echoing the same cmdId arrives. Replies of other kinds, and acks for other
        /// ids, are logged and skipped. Returns false on a send failure or on timeout. A
        /// replyTimeoutMs of 0 keeps waiting without limit.
        /// </summary>
        public bool SendAndWaitForAcknowledgement(PriroraDeviceProtocol connection, ushort cmdId, int replyTimeoutMs)
        {
            PriroraAssert.Assert(connection != null, "SendAndWaitForAcknowledgement provided a null connection");
            PriroraAssert.Assert(!AreCommunicationThreadsRunning(), "SendAndWaitForAcknowledgement requires the communications threads to not be running.");

            // Declared outside the try so that the finally block can return whatever was taken
            // from the message pools.
            TxMessage txMsg = null;
            RxMessage rxMsg = null;

            try
            {
                // Send the message
                txMsg = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_ACK);
                txMsg.AddUShort(cmdId);
                txMsg.End();
                if (!connection.Send(txMsg))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("SendAndWaitForAcknowledgement: Failed sending USB_CMD_ID_ACK message for code {0}.", cmdId));
                    return false;
                }

                // Wait for an ack
                int elapsedTime = 0;
                // Timing starts after the send succeeds, so the timeout covers only the wait for
                // replies.
                var stopWatch = Stopwatch.GetTimestamp();
                do
                {
                    // Each Receive may itself block for up to replyTimeoutMs, so the total wait
                    // can exceed the timeout by up to one more receive period.
                    var recvStatus = connection.Receive(replyTimeoutMs, out rxMsg);
                    if (recvStatus != PriroraDeviceProtocol.ReceiveStatus.Successful)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "SendAndWaitForAcknowledgement: Receive error: " + recvStatus.ToDescription() + ".");
                        // A plain timeout loops straight back. Any other receive error first
                        // pauses a quarter of the timeout, but never less than 100 ms: 1000 ms
                        // gives 250 ms, and 200 ms gives 100 ms.
                        if (recvStatus != PriroraDeviceProtocol.ReceiveStatus.TimeOut)
                        {
                            Thread.Sleep(Math.Max(replyTimeoutMs/4, 100));
                        }
                    }
                    elapsedTime = (int) StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - stopWatch);

                    if (rxMsg != null)
                    {
                        if (rxMsg.Code != TempestMessageCodes.CODE_SEND_ACK)
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("SendAndWaitForAcknowledgement: Received unexpected message : {0}.", rxMsg));
                        }
                        else
                        {
                            // The ack payload echoes the requested command id as a ushort.
                            var ackId = rxMsg.GetUShort();
                            if (ackId != cmdId)
                            {
                                s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("SendAndWaitForAcknowledgement: Received ack with unexpected code '{0}'.", ackId));
                            }
                            else
                            {
                                s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("SendAndWaitForAcknowledgement: Received ack for code '{0}' after {1}.", ackId, elapsedTime));
                                return true;
                            }
                        }
                    }
                }
                while (replyTimeoutMs == 0 || elapsedTime < replyTimeoutMs);

                s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("SendAndWaitForAcknowledgement: Timed out waiting for ack '{0}' message.", cmdId));
                return false;
            }
            finally
            {
                if (txMsg != null)
                {
                    TxMessage.Return(txMsg);
                }

                if (rxMsg != null)
                {
                    RxMessage.Return(rxMsg);
                }
            }
        }

        /// <summary>
        /// With sendInline, the message goes straight out on Connection and skips the queue.
        /// Otherwise, it is queued under the key ACK plus the command id, so the key depends only
        /// on cmdId.
        /// </summary>
        public void SendCommandIdAcknowledgement(ushort cmdId, bool isLowPriority = false, bool sendInline = false)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Sending acknowledgement request to 0x{0:x4}", TileId));

            var txMsg = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_ACK);
            txMsg.AddUShort(cmdId);
            txMsg.End();
            if (sendInline)
            {
                if (!Connection.Send(txMsg))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SendCommandIdAcknowledgement: Inline send of USB_CMD_ID_ACK message failed.");
                    return;
                }
            }
            else
            {
                QueueForSend($"ACK{cmdId}", txMsg, isLowPriority);
            }
        }

        #endregion

        #region USB Control packets.

        /// <summary>
        /// Send the keyboard state to be presented to the host.
        /// </summary>
        public void SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo)
        {
            // The key packet is seven bytes: the modifier byte, then one key code, then five zero
            // bytes.
            TxMessage sendMessage = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_KEY_CONTROL_PACKET);
            sendMessage.AddByte((byte)keyCombo.HidKeyboardModifierKeys);
            sendMessage.AddByte((byte)keyCombo.HidKeyboardKeyCode);
            sendMessage.AddByte(0);
            sendMessage.AddByte(0);
            sendMessage.AddByte(0);
            sendMessage.AddByte(0);
            sendMessage.AddByte(0);
            sendMessage.End();

            // The increment happens after the message is built. The number only makes the queue
            // key unique and is not written into the packet.
            int sequenceNumber = Interlocked.Increment(ref m_keyboardControlMsgSequenceNumber);

            QueueForSend($"KeyCtrl{sequenceNumber}", sendMessage, false);
        }

        public void SendMouseStateToDevice(PriroraDeviceMouseState mouseState)
        {
            // The mouse packet is the button bit byte followed by signed X, Y and wheel deltas,
            // one byte each.
            TxMessage sendMessage = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_MOUSE_CONTROL_PACKET);
            sendMessage.AddByte(mouseState.ButtonStates);
            sendMessage.AddSByte(mouseState.dX);
            sendMessage.AddSByte(mouseState.dY);
            sendMessage.AddSByte(mouseState.Wheel);
            sendMessage.End();

            int sequenceNumber = Interlocked.Increment(ref m_mouseControlMsgSequenceNumber);

            QueueForSend($"MouseCtrl{sequenceNumber}", sendMessage, false);
        }

        public void SendMediaKeyToDevice(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport)
        {
            // The media-key packet is the volume code, then the transport code, then one zero
            // byte.
            TxMessage sendMessage = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_MEDIA_KEY_CONTROL_PACKET);
            sendMessage.AddByte((byte)mkVolume);
            sendMessage.AddByte((byte)mkTransport);
            sendMessage.AddByte(0);
            sendMessage.End();

            int sequenceNumber = Interlocked.Increment(ref m_mediaKeyControlMsgSequenceNumber);

            QueueForSend($"MediaKeyCtrl{sequenceNumber}", sendMessage, false);
        }
		
		#endregion

        /// <summary>
        /// The base class calls this factory, so the args it fills are EvratixTileValueEventArgs,
        /// which can carry TileRegular.
        /// </summary>
        protected override TileValueEventArgs CreateTileValueEventArgs()
        {
            return new EvratixTileValueEventArgs();
        }

        protected override void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            base.FillTileValueEventArgs(tvea);
            tvea.TileType = m_TileType;        // Fill in derived-class value which TileComms does not know.
            // If the args passed in are of another type, only TileType is filled.
            var ltvea = tvea as EvratixTileValueEventArgs;
            if (ltvea != null)
            {
                ltvea.TileRegular = TileRegular;
            }
        }

        protected override bool BlockMessageWhenLocked(byte code)
        {
            // Whatever the base class already blocks stays blocked. This override only adds codes
            // to that set.
            if (base.BlockMessageWhenLocked(code))
			{
				return true;
			}
			// Switch events, encoder deltas and code 52 are always blocked while locked. Touch
			// events are not listed here and pass through.
			switch (code)
			{
				case TempestMessageCodes.CODE_SWITCH_EVENT:
				case TempestMessageCodes.CODE_ENCODER_DELTA_EVENT:
				case 52:
					return true;
				default:
					// Fader position reports are allowed through a lock only while fader
					// calibration mode is on.
					if (code == TempestMessageCodes.CODE_FADER_POSITION_EVENT && !InFaderCalibrationMode)
					{
						return true;
					}
					break;
			}
			return false;
        }

		protected override SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol priroraDeviceConnection)
		{
			// Waits up to 3000 ms for a reply. When there is none, null is returned instead of an
			// empty map.
			var rxMsg = priroraDeviceConnection.SendMessageWaitForReply(TempestMessageCodes.CODE_GET_FIRMWARE_VERSION, 3000);
		    if (rxMsg == null)
		    {
		        return null;
            }
			// The payload is a 4-byte main version followed by 5-byte records (a 1-byte module
			// index and a 4-byte version). A PayloadLength of 14 gives (14-4)/5 = 2 sub-modules,
			// and any trailing partial record is ignored by the integer division.
			uint mainVersion = rxMsg.GetUInt();
			s_trace.TraceEvent(TraceEventType.Information, 0, $"Main module version is {mainVersion}");
			var versions = new SortedDictionary<byte, uint>();
			versions.Add(MainModuleIndex, mainVersion);

			int numSubModules = (rxMsg.PayloadLength-4)/5;
			for (int i = 0; i < numSubModules; i++)
			{
				byte moduleIndex = rxMsg.GetByte();
				uint moduleVersion = rxMsg.GetUInt();
				s_trace.TraceEvent(TraceEventType.Information, 0, $"Sub module {moduleIndex} version is {moduleVersion}");
				// SortedDictionary.Add throws ArgumentException if a record repeats an index,
				// including index 0, which is already used for the main module.
				versions.Add(moduleIndex, moduleVersion);
			}
            RxMessage.Return(rxMsg);

		    return versions;
		}

		protected override uint GetHardwareVersion(PriroraDeviceProtocol priroraDeviceConnection)
		{
			var rxMsg = priroraDeviceConnection.SendMessageWaitForReply(TempestMessageCodes.CODE_GET_HW_VERSION, 3000);
		    if (rxMsg == null)
		    {
		        return 0;
            }
            // The hardware version arrives as a ushort and is widened. A missing reply gives 0.
            uint hwVersion = rxMsg.GetUShort();
			RxMessage.Return(rxMsg);
			return hwVersion;
		}
		
        public void SetDeviceSerialString(string deviceSerialString = null)
        {
            // With a null or empty serial, an empty message is queued.
            var msg = TxMessage.Allocate((byte)MessageId.DeviceSerial);
            if (!string.IsNullOrEmpty(deviceSerialString))
            {
                s_trace.TraceEvent(TraceEventType.Information, "Sending device serial '" + deviceSerialString + "' to tile");
                // Each character becomes one byte, with no length prefix or terminator, so the
                // payload length is the character count. The assert caps that at 255.
                char[] charArray = deviceSerialString.ToCharArray();
                PriroraAssert.Assert(charArray.Length <= byte.MaxValue);
                foreach (char c in charArray)
                {
                    // Only characters below 0x80 are accepted. The first character outside that
                    // range throws, and nothing is queued.
                    if (c < 0x80)
                    {
                        msg.AddSByte((sbyte) c);
                    }
                    else
                    {
                        throw new ArgumentException("SetDeviceSerialString passed non-ASCII characters in string", nameof(deviceSerialString));
                    }
                }
            }
            msg.End();
            QueueForSend("SetDeviceSerial", msg, false);
        }

        public void InitQuanoVias()
        {
            // The initialise-displays request carries a single zero byte.
            var msg = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_CYREFEN_INIT_DISPLAYS);
            msg.AddByte(0);
            msg.End();
            QueueForSend("InitialiseQuanoVia", msg, false);
        }

        public void DebugImageTest()
        {
            m_imageManager.DebugImageCache();
        }

        /// <summary>
        /// Returns true for every code handled here and leaves unknown codes to the base class.
        /// SPCP data returns directly, which has the same result as the break path.
        /// </summary>
        protected override bool HandleTileSpecificMessage(RxMessage tileRxMessage)
		{
			switch (tileRxMessage.Code)
			{
				case TempestMessageCodes.CODE_SWITCH_EVENT:
					HandleSwitchEvent(tileRxMessage);
					break;
				case TempestMessageCodes.CODE_ENCODER_TOUCH_EVENT:
					HandleEncoderTouchEvent(tileRxMessage);
					break;
                case TempestMessageCodes.CODE_ENCODER_DELTA_EVENT:
					HandleEncoderDeltaEvent(tileRxMessage);
					break;
				case TempestMessageCodes.CODE_FADER_TOUCH_EVENT:
					HandleFaderOrAbsEncoderTouchEvent(tileRxMessage);
					break;
				case TempestMessageCodes.CODE_FADER_POSITION_EVENT:
					HandleFaderOrAbsEncoderPositionEvent(tileRxMessage);
					break;
				case TempestMessageCodes.CODE_GET_FIRMWARE_STATUS: // Ignore as logged in Firmware Update code
					break;
				// Acks are normally awaited only by SendAndWaitForAcknowledgement, which reads
				// them itself, so one that arrives through normal dispatch is logged and consumed.
				case TempestMessageCodes.CODE_SEND_ACK:
					byte ackCode = tileRxMessage.GetByte();
					s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Received unexpected ack with code {0} from tile 0x{1:x4}", ackCode, TileId));
					break;
				case TempestMessageCodes.CODE_SEND_SPCP_HOST_DATA:
					HandleSpcpData(tileRxMessage);
				    return true;
				case TempestMessageCodes.CODE_GET_HW_VERSION:
                    HandleHwVersionString(tileRxMessage);
                    break;
				default:
					return base.HandleTileSpecificMessage(tileRxMessage);
			}
			return true;
		}

	    private void HandleHwVersionString(RxMessage tileRxMessage)
	    {
	        const int hwVersionInfoLength = 2;
	        // The length check is on the raw payload buffer. The first two bytes are read in the
	        // machine's byte order by BitConverter, and the version is only written to the
	        // console, not stored.
	        byte[] transmitData = tileRxMessage.PayloadBuffer;
	        if (transmitData.Length >= hwVersionInfoLength)
	        {
	            UInt16 hwVersion = BitConverter.ToUInt16(transmitData, 0);
                Console.WriteLine($"Received hardware version {hwVersion} from device.");
	        }
	        else
	        {
	            s_trace.TraceEvent(TraceEventType.Error, "HandleHwDataString did not receive any valid data.");
	        }
	    }


        private void HandleSpcpData(RxMessage tileRxMessage)
	    {
	        // The registered handler runs synchronously inside message dispatch, before
	        // HandleTileSpecificMessage returns.
	        m_spcpDataAction?.Invoke(tileRxMessage);
	    }

        /// <summary>
        /// Only graphics errors are handled here. Every other code returns false, so the caller can
        /// deal with it. The graphics sub-code byte is turned into text and traced at Error level
        /// with the tile id in hex.
        /// </summary>
        protected override bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode)
		{
			string errorString = "unknown";
			switch (errorCode)
			{
				case TempestMessageCodes.EVENT_GRAPHICS_ERROR:
					var graphicsError = tileRxMessage.GetByte();
					switch (graphicsError)
					{
						case TempestMessageCodes.GRAPHICS_INVALID_COMMAND:
							errorString = $"Graphics error: Invalid Command";
							break;
						case TempestMessageCodes.GRAPHICS_COMMAND_FIFO_FULL:
							errorString = $"Graphics error: Command Fifo full";
							break;
						case TempestMessageCodes.GRAPHICS_INVALID_DISPLAY_ADDRESS:
							errorString = $"Graphics error: Invalid display address";
							break;
						case TempestMessageCodes.GRAPHICS_INVALID_CACHE_ADDRESS:
							errorString = $"Graphics error: Invalid cache address";
							break;
						default:
							errorString = $"Unknown graphics Error ";
							break;
					}
					break;
				default:
					return false;
			}

			s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("Message from tile 0x{0:x4}: Error code {1}, string '{2}'", TileId, errorCode, errorString));

			return true;
		}

		private void HandleSwitchEvent(RxMessage tileRxMessage)
		{
			lock (m_controlLockObj)
			{
				// The payload is a ushort switch index followed by a state byte.
				var whichSwitch = tileRxMessage.GetUShort();
				var state = tileRxMessage.GetByte();	
				if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				{
					s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("USB ReceiverThread: HandleSwitchEvent: switch={0}, state={1}", whichSwitch, state));
				}
				// While the tile is locked, only state 0 reaches the switch; non-zero states are
				// dropped. An index past the switch list is ignored without a trace.
				if (IsLocked && (state != 0))
				{
					s_trace.TraceEvent(TraceEventType.Verbose, 0, "HandleSwitchEvent ignored state {0} as tile locked", state);
				}
				else
					if (whichSwitch < m_pushSwitches.Count)
				{
					m_pushSwitches[whichSwitch].HandleEvent(state);
				}
			}
		}

		private void HandleEncoderTouchEvent(RxMessage tileRxMessage)
		{
			lock (m_controlLockObj)
			{
				// The payload is an encoder index byte and a touch state byte. Out-of-range
				// indices are dropped.
				var whichEncoder = tileRxMessage.GetByte();
				var state = tileRxMessage.GetByte();
				if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				{
					s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("USB ReceiverThread: HandleEncoderTouchEvent: encoder={0}, state={1}", whichEncoder, state));
				}
				if (whichEncoder < m_encoderTouches.Count)
				{
					m_encoderTouches[whichEncoder].HandleEvent(state);
				}
			}
		}

		private void HandleEncoderDeltaEvent(RxMessage tileRxMessage)
		{
			lock (m_controlLockObj)
			{
				var whichEncoder = tileRxMessage.GetByte();
				// The delta arrives as a 6-bit signed value, and values from 32 upwards are
				// shifted down by 64: 63 becomes -1, 33 becomes -31, and 5 stays 5. A byte that
				// reads as a negative sbyte is left as it is.
				int direction = tileRxMessage.GetSByte();
				if (direction >= 32)
				{
					direction -= 64;
				}
				if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
				{
					s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("USB ReceiverThread: HandleEncoderDeltaEvent: encoder={0}, delta={1})", whichEncoder, direction));
				}
				if (whichEncoder < m_encoderDeltas.Count)
				{
					m_encoderDeltas[whichEncoder].HandleEvent(direction);
				}
			}
		}

		private void HandleFaderOrAbsEncoderTouchEvent(RxMessage tileRxMessage)
		{
            lock (m_controlLockObj)
            {
                // The base payload is an index byte and a state byte. A third byte, when present,
                // says whether the index is a fader or an absolute encoder.
                var index = tileRxMessage.GetByte();
                var state = tileRxMessage.GetByte();

                // Firmware Release V16 introduced absolute encoders and changed the format of the message from being always a fader to include the absolute encoder index.
                // So be backwards compatible with the pre-V16 messages, which imply the message contains a fader touch event.
                if (tileRxMessage.PayloadLength == 3)
                {
                    var faderOrAbs = tileRxMessage.GetByte();
                    if (faderOrAbs == TempestMessageCodes.FADER)
                    {
                        HandleFaderTouchEvent(index, state);
                    }
                    else if (faderOrAbs == TempestMessageCodes.ABS_ENCODER)
                    {
                        HandleAbsEncoderTouchEvent(index, state);
                    }
                    else
                    {
                        // For an unknown type byte, the assert fires and neither handler is called
                        // for this event.
                        PriroraAssert.Assert(false, $"Bad encoder type {faderOrAbs}");
                    }
                }
                else
                {
                    HandleFaderTouchEvent(index, state);
                }
            }
        }

        private void HandleFaderOrAbsEncoderPositionEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                // The base payload is an index byte and a ushort position, which is three bytes. A
                // fourth byte selects fader or absolute encoder in the same way as for touch
                // events.
                var index = tileRxMessage.GetByte();
                int absPosition = tileRxMessage.GetUShort();

                // Firmware Release V16 introduced absolute encoders and changed the format of the message from being always a fader to include the absolute encoder index.
                // So be backwards compatible with the pre-V16 messages, which imply the message contains a fader position event.
                if (tileRxMessage.PayloadLength == 4)
                {
                    var faderOrAbs = tileRxMessage.GetByte();
                    if (faderOrAbs == TempestMessageCodes.FADER)
                    {
                        HandleFaderPositionEvent(index, absPosition);
                    }
                    else if (faderOrAbs == TempestMessageCodes.ABS_ENCODER)
                    {
                        HandleAbsEncoderPositionEvent(index, absPosition);
                    }
                    else
                    {
                        PriroraAssert.Assert(false, $"Bad encoder type {faderOrAbs}");
                    }
                }
                else
                {
                    HandleFaderPositionEvent(index, absPosition);
                }
            }
        }

        /// <summary>
        /// The touch goes to both the fader controller and the plain touch input. Each has its own
        /// bounds check, so a fader with only one of the two still gets its event.
        /// </summary>
        private void HandleFaderTouchEvent(int index, byte state)
        {
            if (index < m_faderControllers.Count)
            {
                m_faderControllers[index].HandleTouchEvent(state);
            }
            if (index < m_faderTouches.Count)
            {
                m_faderTouches[index].HandleEvent(state);
            }
        }

        /// <summary>
        /// Position reports go only to the fader controller, never to a separate input list.
        /// </summary>
        private void HandleFaderPositionEvent(int index, int absPosition)
        {
            if (index < m_faderControllers.Count)
            {
                m_faderControllers[index].HandlePositionEvent(absPosition);
            }
        }
        private void HandleAbsEncoderPositionEvent(int index, int absPosition)
        {
            if (index < m_absoluteEncoders.Count)
            {
                m_absoluteEncoders[index].HandleEvent(absPosition);
            }
        }

        private void HandleAbsEncoderTouchEvent(int index, byte state)
        {
            if (index < m_absoluteEncoderTouches.Count)
            {
                m_absoluteEncoderTouches[index].HandleEvent(state);
            }
        }

        /// <summary>
        /// The default does nothing but log; tile types that need detection override it.
        /// </summary>
        public virtual void DetermineTile()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Nothing to do to DetermineTile");
        }



        protected void AddRgbLeds(int numLeds)
        {
            lock (m_controlLockObj)
            {
                // New LEDs are numbered on from the current count: with 4 already present and
                // numLeds 3, the new indices are 4, 5 and 6.
                var startIndex = m_rgbLeds.Count;
                for (int i = 0; i < numLeds; i++)
                {
                    m_rgbLeds.Add(new BroadcastRgbLed(this, i + startIndex, true));
                }
            }
        }
        protected void AddQuanoVias(byte numDisplays, ushort width, ushort height)
        {
            lock (m_controlLockObj)
            {
                // Each display's index is taken from the list count and narrowed to a byte.
                // Repeated calls keep numbering on, and all displays share the tile's image
                // manager and the given size.
                for (Byte index = 0; index < numDisplays; index++)
                {
                    Byte tileIndex = (Byte)m_quanoVias.Count;
                    m_quanoVias.Add(new QuanoVia(this, tileIndex, m_imageManager, width, height));
                }
            }
        }
        /// <summary>
        /// Like the other accessors below, this asserts only the upper bound. The List indexer
        /// itself throws for any index outside the list.
        /// </summary>
        public QuanoVia QuanoViaAtIndex(int index)
        {
            PriroraAssert.Assert(index < m_quanoVias.Count , "Trying to access quanoVias outside of the m_quanoVias array.");
            return m_quanoVias[index];
        }
        internal TileInput SwitchAtIndex(int index)
        {
            PriroraAssert.Assert(index < m_pushSwitches.Count, "Trying to access switches outside of the m_pushSwitches array.");
            return m_pushSwitches[index];
        }

        internal TileInput EncoderTouchAtIndex(int index)
        {
            PriroraAssert.Assert(index < m_encoderTouches.Count, "Trying to access encoder touches outside of the m_encoderTouches array.");
            return m_encoderTouches[index];
        }

        internal TileInput EncoderDeltaAtIndex(int index)
        {
            PriroraAssert.Assert(index < m_encoderDeltas.Count, "Trying to access encoder deltas outside of the m_encoderDeltas array.");
            return m_encoderDeltas[index];
        }

        internal TileInput GetFaderTouchAtIndex(int faderIndex)
        {
            PriroraAssert.Assert(faderIndex < m_faderTouches.Count, "Trying to access fader touch outside of the m_faderTouches array.");
            return m_faderTouches[faderIndex];
        }

        internal FaderBackstopSwitchController FaderBackstopAtIndex(int index)
        {
            // Backstops may only be read when the options say backstop PFL is supported, in
            // addition to the bounds check.
            PriroraAssert.Assert(Options.Options.HasBackstopPfl, "Accessing Backstop indexes when fader backstops aren't supported");
            PriroraAssert.Assert(index < m_faderBackstops.Count, "Trying to access fader backstops outside of the m_faderBackstops array.");
            return m_faderBackstops[index];
        }


        internal RgbLed LedAtIndex(int ledIndex)
        {
            PriroraAssert.Assert(ledIndex >= 0, "Trying to access m_rgbLeds array with a negative index");
            PriroraAssert.Assert(ledIndex < m_rgbLeds.Count, "Trying to access rgb leds outside of the m_rgbLeds array.");
            return m_rgbLeds[ledIndex];
        }

        internal FaderMotorEnable FaderMotorAtIndex(int index)
        {
            PriroraAssert.Assert(index < m_faderMotorEnables.Count, "Trying to access fader motors outside of the m_faderMotorEnables array.");
            return m_faderMotorEnables[index];
        }

        internal FaderPositionOutput FaderPositionAtIndex(int index)
        {
            PriroraAssert.Assert(index < m_faderPositionOutputs.Count, "Trying to access fader positions outside of the m_faderPositionOutputs array.");
            return m_faderPositionOutputs[index];
        }

        internal FaderController FaderControllerAtIndex(int index)
        {
            PriroraAssert.Assert(index < m_faderControllers.Count, "Trying to access fader controllers outside of the m_faderControllers array.");
            return m_faderControllers[index];
        }

        private void SetBrightnessType(object sender, ValueEventArgs e)
        {
            // Other kinds of value args are ignored. The chosen level is stored for later
            // hibernation changes and then sent at once as an Active state, so High sends the byte
            // 160.
            if (e is EnumValueEventArgs<GlobalBrightnessType> enumValueEventArgs)
            {
                m_globalBrightnessType = enumValueEventArgs.EnumValue;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Send a message to the tile to set brightness to {0}", m_globalBrightnessType));
                TxMessage msg = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_HIBERNATION_STATE);
                msg.AddByte(MapBrightnessToHibernation(HibernationState.Active, m_globalBrightnessType));
                msg.End();
                QueueForSend("SetBrightness", msg, false);
            }
        }

        /// <summary>
        /// Active returns the table value. Hibernate returns a tenth of it, rounded up: Normal 120
        /// gives 12, Dim 40 gives 4, and Full 255 gives ceil(25.5) = 26. Every other state sends 0.
        /// </summary>
        private static byte MapBrightnessToHibernation(HibernationState hibernationState, GlobalBrightnessType brightnessType)
        {
            switch (hibernationState)
            {
                case HibernationState.Active: return s_brightnessTypeToByte[brightnessType];
                case HibernationState.Hibernate: return (byte)Math.Ceiling(s_brightnessTypeToByte[brightnessType] * 0.1);
                default: return 0;
            }
        }
        /// <summary>
        /// Uses the brightness level most recently stored by SetBrightnessType, so hibernating
        /// after picking Low sends ceil(8.0) = 8.
        /// </summary>
        public void SetHibernation(HibernationState hibernationState)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Send a message to the tile to set hibernation to {0}", hibernationState));
            TxMessage msg = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_HIBERNATION_STATE);
            msg.AddByte(MapBrightnessToHibernation(hibernationState, m_globalBrightnessType));
            msg.End();
            QueueForSend("SetHibernation", msg, false);
        }



        #region IControlsFaderBackstopPfl

        void IControlsFaderBackstopPfl.SetFaderBackstopPflEnable(int faderIndex, bool enable)
        {
            PriroraAssert.Fail("EvratixTile.SetFaderBackstopPflEnable not implemented");
        }

        void IControlsFaderBackstopPfl.SetFaderBackstopPflNotchPosition(int faderIndex, int position)
        {
            PriroraAssert.Fail("EvratixTile.SetFaderBackstopPflNotchPosition not implemented");
        }

        #endregion



        #region Tile firmware updating
        /// <summary>
        /// The tile type's description is the name shown for firmware updates.
        /// </summary>
        public override string FirmwareUpdateName => m_TileType.ToDescription();
		protected sealed override string FirmwareVersionSearchKey => "SVN_Version:";
		
		protected override bool ModuleIndexIsMainModule(byte moduleIndex)
		{
			return moduleIndex == MainModuleIndex;
		}
		
		/// <summary>
		/// The firmware file is cut just before the version key. When the offset is not above zero,
		/// which includes a key at the very start, the whole file is used.
		/// </summary>
		protected sealed override byte[] GetFirmwareDataFromFirmwareFile(byte[] firmwareData)
		{
			var offset = PriroraDevice.Locate(firmwareData, PriroraDevice.StrToByteArray(FirmwareVersionSearchKey));
			return offset > 0 ? firmwareData.Take(offset).ToArray() : firmwareData;
		}

		/// <summary>
		/// Each module with a resolvable firmware file gets its required version from that file. A
		/// module with no filename is logged at Error and left out of the map instead of being
		/// given 0.
		/// </summary>
		protected override SortedDictionary<byte, uint> GetFirmwareVersions()
		{
			var versions = new SortedDictionary<byte, uint>();
			string filename;
			foreach (byte moduleIndex in FirmwareModuleIndexes)
			{
				if (TryGetTileFirmwareFilename(moduleIndex, out filename))
				{
					uint version = ReadRequiredVersion(filename);
					s_trace.TraceEvent(TraceEventType.Information, 0, $"Module index {moduleIndex} has firmware binary {filename} which is version {version}");
					versions[moduleIndex] = version;
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, $"Failed to get firmware filename for module index {moduleIndex}");
				}
			}
			return versions;
		}

        /// <summary>
        /// Sends the checksum command for one module and then waits up to 15 s for an ack carrying
        /// the same command code. Because it uses SendAndWaitForAcknowledgement, the communication
        /// threads must be stopped. Any exception is traced and turned into false, and the message
        /// is returned to the pool in every case.
        /// </summary>
        protected sealed override bool PrepareTileForFirmwareUpdate(PriroraDeviceProtocol priroraDeviceConnection, byte moduleIndex)
		{
			PriroraAssert.Assert(IsValidModuleIndex(moduleIndex), "TransmitFirmwareStartToTile was provided an invalid moduleIndex");
			var deviceCommunicationID = priroraDeviceConnection.DeviceCommunication.Identifier;
			TxMessage msg = null;
			try
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, $"Sending firmware checksum for module {moduleIndex}");
				msg = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_FIRMWARE_CHECKSUM);
				msg.AddByte(moduleIndex);
				msg.End();
				if (!priroraDeviceConnection.Send(msg))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Unable to send start firmware command to tile with device ID " + deviceCommunicationID + ".");
					return false;
				}
				if (!SendAndWaitForAcknowledgement(priroraDeviceConnection, TempestMessageCodes.CODE_SEND_FIRMWARE_CHECKSUM, 15000))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to receive start firmware ack for tile with device ID " + deviceCommunicationID + ".");
					return false;
				}	
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"FinaliseFirmwareUpdate threw exception trying to send firmware checksum for {deviceCommunicationID}. Exception {ex}");
				return false;
			}
			finally
			{
				if (msg != null)
				{
					TxMessage.Return(msg);
				}
			}

			return true;
		}
		
		/// <summary>
		/// Splits the image into blocks of up to 128 bytes. Each block message holds the byte
		/// offset, the block size and the data. Every block waits up to 1000 ms for an ack keyed by
		/// its block number, and a missed ack resends the same message. A failed send throws at
		/// once.
		/// </summary>
		protected sealed override void TransmitFirmwareDataToDevice(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData)
		{
			var dataTransferStopwatch = new UsingStopwatch.UsingStopwatchData(1);

			PriroraAssert.Assert(priroraDeviceConnection != null, "TransmitFirmwareDataToDevice was provided null priroraDeviceConnection");
			PriroraAssert.Assert(priroraDeviceConnection.DeviceCommunication != null, "TransmitFirmwareDataToDevice was provided null priroraDeviceConnection.DeviceCommunication");
			PriroraAssert.Assert(priroraDeviceConnection.DeviceCommunication.Identifier != null, "TransmitFirmwareDataToDevice was provided null DeviceCommunication Identifier");
			var deviceCommunicationID = priroraDeviceConnection.DeviceCommunication.Identifier;

			var firmwareDataSent = 0;
			var firmwareDataSize = firmwareData.Length;
			// Missed acks are counted across the whole transfer, not per block, so five failures
			// spread over different blocks still abort the update.
			var errorCount = 0;

			var blockNo = 0;
			// Ceiling division: 300 bytes gives (300+127)/128 = 3 blocks, of 128, 128 and 44 bytes
			// at offsets 0, 128 and 256.
			var totalBlocks = (firmwareDataSize + 128 - 1) / 128;
			while (firmwareDataSize > 0)
			{
				bool resend;
				var txMsg = TxMessage.Allocate(TempestMessageCodes.CODE_SEND_FIRMWARE_DATA);
				// A block is never larger than 128, so it fits the byte length that AddBuffer
				// takes.
				int blockSize = firmwareDataSize < 128 ? firmwareDataSize : 128;
				txMsg.AddInt(firmwareDataSent);
				txMsg.AddInt(blockSize);
				txMsg.AddBuffer(firmwareData, firmwareDataSent, (byte)blockSize);
				txMsg.End();
				
				// The offsets move forward once the message is built. A resend reuses the finished
				// message, so it carries the same block again.
				firmwareDataSent += blockSize;
				firmwareDataSize -= blockSize;

				do
				{
					resend = false;
					s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Transmitting block {blockNo} of {totalBlocks} to device {deviceCommunicationID}");
					using (new UsingStopwatch("Firmware Block Transfer", dataTransferStopwatch, null, 250, null))
					{
						if (!priroraDeviceConnection.Send(txMsg))
						{
							TxMessage.Return(txMsg);
							throw new InvalidOperationException($"Unable to send firmware block {blockNo} of {totalBlocks} to tile with device ID {deviceCommunicationID}");
						}
					}
					if (!SendAndWaitForAcknowledgement(priroraDeviceConnection, (ushort)blockNo, 1000))
					{
						errorCount++;
						resend = true;
						s_trace.TraceEvent(TraceEventType.Warning, 0, $"Device {deviceCommunicationID} failed to receive ack for firmware block {blockNo}.");
						if (errorCount >= 5)
						{
							TxMessage.Return(txMsg);
							throw new InvalidOperationException("Device "+ deviceCommunicationID + " exceeded maximum number of firmware transmission errors");
						}
					}
					else
					{
						// The block number moves on only after an ack, so a resent block is acked
						// under the same number.
						blockNo++;
					}
				} while (resend);
				// Both throw paths return the message before throwing; this call covers the normal
				// path once the block is acknowledged.
				TxMessage.Return(txMsg);
			}
			// Gives average, minimum, maximum and count, plus detailed timing, for all block sends
			// of this transfer.
			s_trace.TraceEvent(TraceEventType.Information, 0, "Firmware block transfer info : " + dataTransferStopwatch.ToAvgMinMaxAndCountString() + Environment.NewLine + dataTransferStopwatch.ToDetailedTimingString());
		}
        
        #endregion
	}
}
