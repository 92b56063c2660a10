/*
 * Wraps one FTDI USB device, identified by its serial number, behind the
 * PriroraDeviceCommunication interface by calling the FtdiDriver functions with a stored native
 * handle. Instances come only from GetInstanceForDeviceNodeAndUpdate, which reuses an existing
 * instance when the serial number is already known and otherwise creates one that the constructor
 * adds to a static list. A handle opened with OpenDevice is used by the configuration, send, read
 * and status calls and cleared by CloseDevice. A per-instance reader/writer lock lets many driver
 * calls share the handle, while opening, closing and refreshing device details get exclusive
 * access. The static constructor also registers console diagnostic commands that find listed
 * devices by serial number and call the driver directly with their handles.
 */
namespace PRIRORA.Communication.Ftdi
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;

	using PRIRORA.CmdInterp;

	using Severity;

	using ValdaRio;

	using TalbeVik;

	using UtilsLib;

	using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

	#region type: fdti device communication

	/// <summary>
	/// Communication with an FTDI USB device through the D2XX driver.
	/// </summary>
	public sealed class FtdiDeviceCommunication : PriroraDeviceCommunication
	{
		#region fields

		/// <summary>
		/// Trace source shared by every instance and by the static terminal commands, created with
		/// level Information.
		/// </summary>
		private static readonly SeverityTraceSource s_trace;

		/// <summary>
		/// Registry of every instance ever created, locked with its own monitor whenever it is read
		/// or changed. No method of this class removes an entry, so a closed device stays listed
		/// and can still be found by serial number.
		/// </summary>
		private static readonly List<FtdiDeviceCommunication> s_activeDevices;

		/// <summary>
		/// Must be a reference type, since its fields are changed through this readonly field:
		/// readonly fixes only the reference, and the handle and details inside are updated in
		/// place.
		/// </summary>
		private readonly FtdiDriver.FT_DEVICE_LIST_INFO_NODE m_deviceNode;
		/// <summary>
		/// Recursion is needed because several methods take this lock again on the same thread:
		/// OpenDevice holds the write lock while calling GetDriverVersion (read) and CloseDevice
		/// (write), and SetFlowControl holds a read lock while calling GetFtdiFlowControl, which
		/// takes another.
		/// </summary>
		private readonly ReaderWriterLockSlim m_deviceLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		#endregion

		#region constructors
		
		/// <summary>
		/// Runs once before the first use of the type, so the list exists before any constructor
		/// adds to it and the FTDI console commands are registered even if no device is ever
		/// created.
		/// </summary>
		static FtdiDeviceCommunication()
		{
			s_trace = new SeverityTraceSource(nameof(FtdiDeviceCommunication), SourceLevels.Information);

			s_activeDevices = new List<FtdiDeviceCommunication>();

			AddTerminalCommands();
		}

		/// <summary>
		/// Private so that all creation goes through GetInstanceForDeviceNodeAndUpdate, which looks
		/// for an existing instance with the same serial first. The node is stored as given and the
		/// new instance registers itself in the static list.
		/// </summary>
		private FtdiDeviceCommunication(FtdiDriver.FT_DEVICE_LIST_INFO_NODE ftdiNode)
		{
			m_deviceNode = ftdiNode;

			s_trace.TraceInformation($"Created {nameof(FtdiDeviceCommunication)} with serial {ftdiNode.SerialNumber}, description: {ftdiNode.Description}");
			// The list lock is taken after the node is stored, so anything that finds this
			// instance in the list sees a usable serial number.
			lock (s_activeDevices)
			{
				s_activeDevices.Add(this);
			}
		}

		#endregion

		#region properties

		/// <remarks>
		/// MSDN Windows USB 
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/ff539173(v=vs.85).aspx
		/// The bulk transfer protocol requires that any queue, buffer, or temporary storage of data must be 64K or less. 
		/// Clients typically need to use larger buffers, so client drivers must split or break larger client data transfers 
		/// down into a collection of 64K or smaller buffers. Each 64K or less buffer can then be passed to a device driver. 
		/// The primary function of splitting large client buffers into smaller 64K or less ones is for efficiency in the 
		/// device driver scheduler. By having each buffer at 64K or smaller, the scheduler can interleave traffic from 
		/// several transfers into a more efficient and continuous stream of USB transactions. Without this requirement, 
		/// devices could be starved.
		/// A device driver should leave bulk data splitting to the client driver whenever it can. The client driver has 
		/// the required knowledge on how to break up the IRP into smaller IRPs, whereas vendor drivers do not.
		/// Under RTM/XP, failure to break up larger bulk transfers into smaller 64K or less bulk buffers can cause other
		/// functionality in PCI scheduling to fail.
		/// FTDI D2XX driver is in kernel mode, and therefore it has all the right to use bulk transfers as large as one wants.
		/// The FT_Read function may break the data into multiple 64kB submits.  Also, from what I understand, we should not use
		/// buffers larger than 64kB ( http://msdn.microsoft.com/en-us/library/windows/desktop/ff539173(v=vs.85).aspx)
		/// The recommendation given by FTDI is to not use more than 4096 (bytes?)
		/// http://www.ftdichip.com/Support/Documents/TechnicalNotes/TN_132%20D2XX%20on%20a%20High-Speed%20IN%20Pipe.pdf
		/// </remarks>
		public override uint? MaxRxBytesBufferSize => 64 * 1024;

		/// <summary>
		/// Returns the serial number, which is the key used to match instances in
		/// GetInstanceForDeviceNodeAndUpdate and in every terminal command.
		/// </summary>
		public override string Identifier
		{
			get
			{
				try
				{
					m_deviceLock.EnterReadLock();
					return m_deviceNode.SerialNumber;
				}
				finally
				{
					m_deviceLock.ExitReadLock();
				}
			}
		}

		public override string Description
		{
			get
			{
				try
				{
					m_deviceLock.EnterReadLock();
					return m_deviceNode.Description;
				}
				finally
				{
					m_deviceLock.ExitReadLock();
				}
			}
		}

		/// <summary>
		/// A device counts as open exactly when its stored handle is nonzero; CloseDevice and
		/// CloseDeviceCmd reset the handle to zero even when the driver close fails.
		/// </summary>
		public override bool IsOpen
		{
			get
			{
				try
				{
					m_deviceLock.EnterReadLock();
					return m_deviceNode.DeviceHandle != IntPtr.Zero;
				}
				finally
				{
					m_deviceLock.ExitReadLock();
				}
			}
		}

		#endregion

		#region methods public

		/// <summary>
		/// Takes the write lock because it replaces the handle. On Windows it also asks for the
		/// driver version as a check that the handle works; if that fails the device is closed
		/// again and false is returned. Returns true only when both steps succeed, or when only the
		/// open was needed.
		/// </summary>
		public override bool OpenDevice()
		{
			try
			{
				m_deviceLock.EnterWriteLock();
				s_trace.TraceVerbose($"Opening device {m_deviceNode} ");

				// The driver writes the new handle straight into the node, so IsOpen reflects it
				// as soon as the write lock is released.
				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.OpenBySerialNumber(m_deviceNode.SerialNumber, out m_deviceNode.DeviceHandle);
				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceInformation($"{nameof(OpenDevice)}: Failed to open device {m_deviceNode.SerialNumber}: {ftdiStatus}, Handle: 0x[{m_deviceNode.DeviceHandle:X}]");

					// assert that if there was a failure that we didn't indicate a valid handle.
					PriroraAssert.Assert(
						m_deviceNode.DeviceHandle == IntPtr.Zero,
						$"Device open failed but returned a non zero device handle 0x{m_deviceNode.DeviceHandle:X}");

					return false;
				}

				// get driver version if driver is windows. otherwise unsupported
				string driverVersionString = null;
				// The driver version query runs only on Windows platforms; elsewhere
				// driverVersionString stays null and the trace below omits it.
				if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
				{
					ftdiStatus = GetDriverVersion(out driverVersionString);
					if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
					{
						s_trace.TraceInformation($"{nameof(OpenDevice)}: Failed to get driver version for device {m_deviceNode.SerialNumber}: {ftdiStatus}");
						// CloseDevice takes the write lock again on this thread, which works only
						// because the lock supports recursion; it resets the handle so a failed
						// open leaves IsOpen false.
						CloseDevice();
						return false;
					}
				}

				s_trace.TraceInformation($@"{nameof(OpenDevice)}: Device {m_deviceNode.SerialNumber} opened with handle 0x{m_deviceNode.DeviceHandle:X} {(driverVersionString == null ? "" : ("Driver version " + driverVersionString))}");
				return true;
			}
			finally
			{
				m_deviceLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Returns false both when the device was already closed and when the driver close fails,
		/// so a second call after a successful close returns false. Only a real, successful close
		/// returns true.
		/// </summary>
		public override bool CloseDevice()
		{
			try
			{
				m_deviceLock.EnterWriteLock();

				s_trace.TraceVerbose($"CloseDevice for {m_deviceNode} ");
				if (m_deviceNode.DeviceHandle == IntPtr.Zero)
				{
					s_trace.TraceInformation($"{nameof(CloseDevice)}: Device {m_deviceNode.SerialNumber} was already closed.");
					return false;
				}

				s_trace.TraceInformation($"{nameof(CloseDevice)}: Closing device {m_deviceNode.SerialNumber} with handle 0x{m_deviceNode.DeviceHandle:X}");
				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.Close(m_deviceNode.DeviceHandle);
				// The handle is cleared before the status is checked, so after any close attempt
				// IsOpen reports false and later calls will not reuse a handle the driver may
				// already have released.
				m_deviceNode.DeviceHandle = IntPtr.Zero;
				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceWarning($"Ftdi Device Error Close: {ftdiStatus} for {m_deviceNode.SerialNumber}");
					return false;
				}

				s_trace.TraceInformation($"Ftdi device {m_deviceNode.SerialNumber} closed.");
				return true;
			}
			finally
			{
				m_deviceLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Maps an exact numeric rate to the driver's rate value; only the fourteen listed rates
		/// are recognised.
		/// </summary>
		private FtdiDriver.FT_BAUD_RATE GetFtdiBaudRate(uint baudRate)
		{
			switch (baudRate)
			{
				case 300: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_300;
				case 600: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_600;
				case 1200: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_1200;
				case 2400: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_2400;
				case 4800: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_4800;
				case 9600: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_9600;
				case 14400: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_14400;
				case 19200: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_19200;
				case 38400: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_38400;
				case 57600: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_57600;
				case 115200: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200;
				case 230400: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_230400;
				case 460800: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_460800;
				case 921600: return FtdiDriver.FT_BAUD_RATE.FT_BAUD_921600;
				// Any other value, such as 250000 or 0, is logged and sent as 115200, so
				// SetBaudRate then reports only whether the driver accepted 115200.
				default:
					s_trace.TraceInformation(
						$"Unable to convert {baudRate} to FTDI baud rate. Defaulting to {FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200}.");
					return FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200;
			}
		}

		/// <summary>
		/// Only reads the handle, so the shared read lock is enough, and other read-locked calls
		/// may run at the same time.
		/// </summary>
		public override bool SetBaudRate(uint baudRate)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Invalid Ftdi device handle when setting baud rate.");

				FtdiDriver.FT_BAUD_RATE ftdiBaudRate = this.GetFtdiBaudRate(baudRate);
				return FtdiDriver.SetBaudRate(m_deviceNode.DeviceHandle, ftdiBaudRate) == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Succeeds only when the driver reports success and every requested byte was written; for
		/// example a request of 100 bytes with 64 reported sent returns false with numBytesSent
		/// left at 64.
		/// </summary>
		public override bool SendBuffer(byte[] buffer, uint numBytes, out uint numBytesSent)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Ftdi device handle was invalid.");

				FtdiDriver.FT_STATUS ftStatus = FtdiDriver.Write(m_deviceNode.DeviceHandle, buffer, numBytes, out numBytesSent);
				if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceWarning($"SendBuffer device {m_deviceNode.SerialNumber} write failed: {ftStatus}. Claimed {numBytesSent} of {numBytes} written. NumTxBytes: {NumTxBytes}");
					return false;
				}

				// A short write is treated as failure even though the driver status was OK.
				if (numBytesSent != numBytes)
				{
					s_trace.TraceWarning($"SendBuffer device {m_deviceNode.SerialNumber}: Didn't write required number of bytes. Sent {numBytesSent} of {numBytes} total bytes");
					return false;
				}

				s_trace.TraceVerbose($"SendBuffer for device {m_deviceNode.SerialNumber} had {numBytesSent} bytes written");
				return true;
			}
			catch (Exception ex)
			{
				// On an exception the out count is forced to zero, so callers never see a partial
				// count from a write that threw; the method then falls through to return false.
				s_trace.TraceWarning($"SendBytes to device {m_deviceNode.SerialNumber} failed with {ex}");
				numBytesSent = 0;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}

			return false;
		}

		/// <summary>
		/// Returns text instead of failing, and asserts nothing about the handle, so it can be
		/// called on a closed device and simply reports the driver's error code.
		/// </summary>
		public override string GetDebugString(string preamble)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetStatus(
					m_deviceNode.DeviceHandle,
					out uint numRxBytes,
					out uint numTxBytes,
					out FtdiDriver.FT_EVENT_FLAGS eventStatus);
				if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					return $"{preamble}FTDI driver unable to GetStatus. Error code {ftStatus}";
				}

				return $"{preamble}Ftdi device {m_deviceNode.SerialNumber} has rx:{numRxBytes}, tx:{numTxBytes}, status {eventStatus}";
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Uses the driver's combined status call and keeps only the receive queue count; on
		/// failure the count is set to zero so callers comparing it against a needed size see too
		/// little data.
		/// </summary>
		public override bool GetNumRxBytes(out uint numRxBytes)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetStatus(
					m_deviceNode.DeviceHandle,
					out numRxBytes,
					out uint numTxBytes,
					out FtdiDriver.FT_EVENT_FLAGS eventStatus);
				if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					numRxBytes = 0;
					s_trace.TraceWarning($"Ftdi device {m_deviceNode.SerialNumber} unable to determine the number of rx bytes : {ftStatus}");
					return false;
				}

				return true;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Same status call as GetNumRxBytes, keeping only the transmit queue count, and zero on
		/// failure.
		/// </summary>
		public override bool GetNumTxBytes(out uint numTxBytes)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetStatus(
					m_deviceNode.DeviceHandle,
					out uint numRxBytes,
					out numTxBytes,
					out FtdiDriver.FT_EVENT_FLAGS eventStatus);
				if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					numTxBytes = 0;
					s_trace.TraceWarning($"Ftdi device {m_deviceNode.SerialNumber} unable to determine the number of tx bytes : {ftStatus}");
					return false;
				}

				return true;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Discards both receive and transmit driver queues. Unlike Purge it asserts nothing about
		/// the handle and logs success at information level.
		/// </summary>
		public override bool ClearIOQueue()
		{
			try
			{
				m_deviceLock.EnterReadLock();

				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.Purge(
					m_deviceNode.DeviceHandle,
					FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_RX | FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_TX);
				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceWarning($"Ftdi device {m_deviceNode.SerialNumber} had error {ftdiStatus} when purging");
				}
				else
				{
					s_trace.TraceInformation($"Ftdi device {m_deviceNode.SerialNumber} was purged");
				}

				return ftdiStatus == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Polls the receive queue until at least numBytesToRead bytes are waiting, then reads
		/// exactly that many in one driver call. Returns true only when the read succeeds and
		/// returns the full count.
		/// </summary>
		public override bool ReadByteArray(out byte[] readBuffer, uint numBytesToRead, out uint numBytesRead)
		{
			//use short time to sleep while waiting for requested data to be available.
			//in seconds, the total wait time is
			// 10 * 100 / 1000 = 1 
			int sleepTime = 100;
			int numAttempts = 10;

			uint numBytesAvailable = 0;

			// The buffer is allocated at the requested size before waiting, so the caller receives
			// an array of that length even when the method returns false.
			readBuffer = new byte[numBytesToRead];
			numBytesRead = 0;

			int numLoops = 0;
			// The count is checked before the first sleep, so data already waiting causes no
			// delay. The loop ends early if the status query fails; for example, asking for 8
			// bytes with 3 and then 8 waiting leaves the loop after one sleep with numLoops at 1.
			while ((numLoops < numAttempts) && this.GetNumRxBytes(out numBytesAvailable) && (numBytesAvailable < numBytesToRead))
			{
				//this is a "busy loop" - not a good way to do this. Should use Ftdi events instead of polling & sleeping until all bytes are available.
				Thread.Sleep(sleepTime);
				numLoops++;
			}

			// Also covers a failed status query, since GetNumRxBytes then reports zero; a request
			// for zero bytes never waits and goes straight to the read.
			if (numBytesAvailable < numBytesToRead)
			{
				s_trace.TraceInformation($"Device {this.Identifier}: Failed waiting for data after {numLoops} attempt(s)");
				return false;
			}

			// The outer try catches exceptions from the driver read, and the inner try/finally
			// releases the read lock.
			try
			{
				FtdiDriver.FT_STATUS ftStatus;

				try
				{
					// The read lock is held only around the driver read, not during the polling
					// above, because GetNumRxBytes takes and releases its own lock on each call.
					m_deviceLock.EnterReadLock();
					ftStatus = FtdiDriver.Read(m_deviceNode.DeviceHandle, readBuffer, numBytesToRead, out numBytesRead);
				}
				finally
				{
					m_deviceLock.ExitReadLock();
				}

				if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceWarning($"ReadByteArray for device {this.Identifier} failed to read bytes. Reason : {ftStatus}. Read {numBytesRead} of {numBytesToRead} bytes.");
					return false;
				}

				// A short read counts as failure, so callers can rely on numBytesToRead valid
				// bytes whenever true is returned.
				if (numBytesRead != numBytesToRead)
				{
					s_trace.TraceWarning($"ReadByteArray for device {Identifier}: Didn't read required number of bytes. Read {numBytesRead}, requested {numBytesToRead}");
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				// Exceptions are logged and turned into a false result by the return below;
				// numBytesRead keeps whatever value it had before the throw.
				s_trace.TraceInformation($"Device {this.Identifier}: ReadByteArray to device failed with {ex}");
			}

			return false;
		}

		/// <summary>
		/// Converts the generic line settings and sends them to the driver under the read lock.
		/// Unsupported settings throw from the conversion, and the finally block still releases the
		/// lock.
		/// </summary>
		public override bool SetDataCharacteristics(PriroraDeviceCommunication.LineControl defaultDeviceDataCharacteristics)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Invalid Ftdi device handle when setting flow control.");

				// Throws NotSupportedException for one-and-a-half stop bits and for five- or
				// six-bit words, and ArgumentOutOfRangeException for unknown enum values; none of
				// these are caught here.
				FtdiDriver.DeviceDataCharacteristics deviceDataCharacteristics =
					GetFtdiDeviceCharacteristics(defaultDeviceDataCharacteristics);

				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.SetDataCharacteristics(m_deviceNode.DeviceHandle, deviceDataCharacteristics);
				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceError($"Failed to set flow control with {ftdiStatus}.");
				}

				return ftdiStatus == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Pure mapping from the generic parity, stop bit and word length settings to the driver's
		/// values; it touches no device state and needs no lock.
		/// </summary>
		private FtdiDriver.DeviceDataCharacteristics GetFtdiDeviceCharacteristics(LineControl deviceLineControl)
		{
			FtdiDriver.DeviceDataCharacteristics ftdiLineControl = new FtdiDriver.DeviceDataCharacteristics();

			switch (deviceLineControl.Parity)
			{
				case Parity.None:
					ftdiLineControl.Parity = FtdiDriver.FT_PARITY.FT_PARITY_NONE;
					break;
				case Parity.Odd:
					ftdiLineControl.Parity = FtdiDriver.FT_PARITY.FT_PARITY_ODD;
					break;
				case Parity.Even:
					ftdiLineControl.Parity = FtdiDriver.FT_PARITY.FT_PARITY_EVEN;
					break;
				case Parity.Mark:
					ftdiLineControl.Parity = FtdiDriver.FT_PARITY.FT_PARITY_MARK;
					break;
				case Parity.Space:
					ftdiLineControl.Parity = FtdiDriver.FT_PARITY.FT_PARITY_SPACE;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(deviceLineControl.Parity));
			}

			switch (deviceLineControl.StopBits)
			{
				case StopBits.One:
					ftdiLineControl.StopBits = FtdiDriver.FT_STOP_BITS.FT_STOP_BITS_1;
					break;
				case StopBits.OneHalf:
					// The driver values used here offer only one and two stop bits, so this
					// setting is rejected rather than approximated.
					throw new NotSupportedException("Ftdi Device doesn't support one half stop bits");
				case StopBits.Two:
					ftdiLineControl.StopBits = FtdiDriver.FT_STOP_BITS.FT_STOP_BITS_2;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(deviceLineControl));
			}

			switch (deviceLineControl.WordLength)
			{
				// Only seven- and eight-bit words are mapped; smaller sizes are rejected before
				// anything reaches the driver.
				case WordLength.Five:
					throw new NotSupportedException($"Ftdi Device doesn't support word length of five");
				case WordLength.Six:
					throw new NotSupportedException("Ftdi Device doesn't support word length of six");
				case WordLength.Seven:
					ftdiLineControl.WordLength = FtdiDriver.FT_DATA_BITS.FT_BITS_7;
					break;
				case WordLength.Eight:
					ftdiLineControl.WordLength = FtdiDriver.FT_DATA_BITS.FT_BITS_8;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return ftdiLineControl;
		}

		/// <summary>
		/// Builds the driver flow control structure. The XOn and XOff characters are copied
		/// whatever the flow control type, and an unknown type throws.
		/// </summary>
		private FtdiDriver.DeviceFlowControl GetFtdiFlowControl(FlowControl deviceFlowControl)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				FtdiDriver.DeviceFlowControl ftdiFlowControl = new FtdiDriver.DeviceFlowControl
				{
					Xon = deviceFlowControl.XOn,
					Xoff = deviceFlowControl.XOff
				};

				switch (deviceFlowControl.FlowControlType)
				{
					case FlowControlType.None:
						ftdiFlowControl.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_NONE;
						break;
					case FlowControlType.RtsCts:
						ftdiFlowControl.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS;
						break;
					case FlowControlType.DtrDsr:
						ftdiFlowControl.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_DTR_DSR;
						break;
					case FlowControlType.XonXoff:
						ftdiFlowControl.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_XON_XOFF;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				return ftdiFlowControl;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Asserts an open handle, converts the settings and applies them. The conversion call
		/// takes the read lock again on this thread, which relies on the lock allowing recursion.
		/// </summary>
		public override bool SetFlowControl(FlowControl defaultDeviceFlowControl)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Invalid Ftdi device handle when setting flow control.");

				FtdiDriver.DeviceFlowControl ftdiFlowControl = GetFtdiFlowControl(defaultDeviceFlowControl);

				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.SetFlowControl(m_deviceNode.DeviceHandle, ftdiFlowControl);
				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceError($"Failed to set flow control with {ftdiStatus}.");
				}

				return ftdiStatus == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Both timeouts are passed through unchanged in milliseconds; no range checks are made
		/// here.
		/// </summary>
		public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Invalid Ftdi device handle when setting timeouts.");

				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.SetTimeouts(m_deviceNode.DeviceHandle, defaultReadTimeoutMs, defaultWriteTimeoutMs);
				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceError($"Failed to set timeouts with {ftdiStatus}.");
				}

				return ftdiStatus == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// The latency value is a byte, so at most 255 ms can be requested.
		/// </summary>
		public override bool SetLatencyTimer(byte defaultLatencyMs)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Invalid Ftdi device handle when setting latency timer.");

				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.SetLatencyTimer(m_deviceNode.DeviceHandle, defaultLatencyMs);

				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceError($"Failed to set latency timer. {ftdiStatus}.");
				}

				return ftdiStatus == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Builds the event object through the factory without touching the device, so it works
		/// whether or not the device is open.
		/// </summary>
		public override IReceivedDataEvent CreateDataReceivedEvent(bool initialState)
		{
			return ReceivedDataEventFactory.BuildReceivedDataEvent(initialState);
		}

		/// <summary>
		/// Asks the driver to signal the given event when characters arrive; on success the event
		/// can be waited on in place of polling the receive queue.
		/// </summary>
		public override bool RegisterReceivedEvent(IReceivedDataEvent receivedDataEvent)
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Invalid Ftdi device handle when calling RegisterReceivedEvent.");

				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.SetEventNotification(
					m_deviceNode.DeviceHandle,
					FtdiDriver.FT_EVENT_FLAGS.FT_EVENT_RXCHAR,
					receivedDataEvent);

				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceError($"Failed to set received event with {ftdiStatus}.");
				}

				return ftdiStatus == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Clears both driver queues like ClearIOQueue, but asserts an open handle first and logs
		/// failures at error level.
		/// </summary>
		public override bool Purge()
		{
			try
			{
				m_deviceLock.EnterReadLock();
				PriroraAssert.Assert(m_deviceNode.DeviceHandle != IntPtr.Zero, $"Invalid Ftdi device handle when setting latency timer.");

				FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.Purge(
					m_deviceNode.DeviceHandle,
					FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_RX | FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_TX);

				if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
				{
					s_trace.TraceError($"Failed to purge device with {ftdiStatus}.");
				}

				return ftdiStatus == FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Formats the location as eight lowercase hex digits; for example 0x1A prints as
		/// 0x0000001a.
		/// </summary>
		public override string ToString()
		{
			try
			{
				m_deviceLock.EnterReadLock();
				return $"Ftdi Device Serial \"{m_deviceNode.SerialNumber}\", Description \"{m_deviceNode.Description}\", Handle [0x{m_deviceNode.DeviceHandle:X}], Location [0x{m_deviceNode.LocationId:x8}] ID {m_deviceNode.ID}, Type {m_deviceNode.Type}, Flags {m_deviceNode.Flags}";
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		/// <summary>
		/// Keeps one instance per serial number. A matching instance is refreshed from the new node
		/// and returned, keeping its open handle; the given node is stored only when no instance
		/// matches.
		/// </summary>
		public static FtdiDeviceCommunication GetInstanceForDeviceNodeAndUpdate(FtdiDriver.FT_DEVICE_LIST_INFO_NODE ftdiNode)
		{
			s_trace.TraceVerbose($"{nameof(GetInstanceForDeviceNodeAndUpdate)} for ftdiNode {ftdiNode}");
			lock (s_activeDevices)
			{
				//if there has been an instance already created for this device, then update its parameters
				//use the found device instead of the one passed in.
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					// Serial numbers are compared with exact, case-sensitive string equality here,
					// while the terminal commands match ignoring case. Identifier takes the
					// instance read lock while the list lock is held, so the list lock is always
					// taken first.
					if (deviceComm.Identifier == ftdiNode.SerialNumber)
					{
						s_trace.TraceVerbose($"{nameof(GetInstanceForDeviceNodeAndUpdate)} found device with matching serial {ftdiNode.SerialNumber}");
						deviceComm.UpdateDevice(ftdiNode);
						return deviceComm;
					}
				}
			}

			//Otherwise there was no device found. Create a new Ftdi device communication and return it.
			s_trace.TraceVerbose($"Creating a new Ftdi device communication for {ftdiNode.SerialNumber}");
			// Created outside the list lock; the constructor takes the lock itself to add the
			// instance.
			return new FtdiDeviceCommunication(ftdiNode);
		}

		#endregion

		#region methods private

		/// <summary>
		/// Copies description, flags, ID, location and type from a freshly enumerated node when
		/// they differ, logging each change. The handle is never copied, so an open device keeps
		/// its handle across rediscovery.
		/// </summary>
		private void UpdateDevice(FtdiDriver.FT_DEVICE_LIST_INFO_NODE ftdiNode)
		{
			PriroraAssert.Assert(ftdiNode != null, "UpdateDevice Ftdi node was invalid.");
			try
			{
				m_deviceLock.EnterWriteLock();

				s_trace.TraceVerbose($"UpdateDevice {m_deviceNode} with ftdiNode {ftdiNode}");

				// A node with another serial number is refused and nothing changes, so an instance
				// always keeps the serial it was created with.
				if (m_deviceNode.SerialNumber != ftdiNode.SerialNumber)
				{
					s_trace.TraceError($"{nameof(UpdateDevice)}: Attempt to update a device {m_deviceNode.SerialNumber} with a different serial number {ftdiNode.SerialNumber}");
					return;
				}

				if (m_deviceNode.Description != ftdiNode.Description)
				{
					s_trace.TraceInformation($"{nameof(UpdateDevice)}: Update Description for {m_deviceNode.SerialNumber} from \"{m_deviceNode.Description}\" to \"{ftdiNode.Description}\"");
					m_deviceNode.Description = ftdiNode.Description;
				}

				//update flags
				if (m_deviceNode.Flags != ftdiNode.Flags)
				{
					s_trace.TraceInformation($"{nameof(UpdateDevice)}: Update Flags for {m_deviceNode.SerialNumber} from {m_deviceNode.Flags} to {ftdiNode.Flags}");
					m_deviceNode.Flags = ftdiNode.Flags;
				}

				//update ID
				if (m_deviceNode.ID != ftdiNode.ID)
				{
					s_trace.TraceInformation($"{nameof(UpdateDevice)}: Update ID for {m_deviceNode.SerialNumber} from {m_deviceNode.ID} to {ftdiNode.ID}");
					m_deviceNode.ID = ftdiNode.ID;
				}

				//update LocId
				if (m_deviceNode.LocationId != ftdiNode.LocationId)
				{
					s_trace.TraceVerbose($"{nameof(UpdateDevice)}: Update LocId for {m_deviceNode.SerialNumber} from 0x{m_deviceNode.LocationId:x8} to 0x{ftdiNode.LocationId:x8}");
					m_deviceNode.LocationId = ftdiNode.LocationId;
				}

				//update type
				if (m_deviceNode.Type != ftdiNode.Type)
				{
					s_trace.TraceInformation($"{nameof(UpdateDevice)}: Update LocId for {m_deviceNode.SerialNumber} from {m_deviceNode.Type} to {ftdiNode.Type}");
					m_deviceNode.Type = ftdiNode.Type;
				}
			}
			finally
			{
				m_deviceLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Returns FT_INVALID_HANDLE when the device is not open. Otherwise it asks the driver and
		/// formats the version as three dot-separated hex fields; driverVersionString stays null on
		/// any failure.
		/// </summary>
		private FtdiDriver.FT_STATUS GetDriverVersion(out string driverVersionString)
		{
			try
			{
				m_deviceLock.EnterReadLock();

				s_trace.TraceVerbose($"Getting ftdi driver version for device {ToString()}");
				// set return string to invalid value.
				driverVersionString = null;

				// IsOpen takes the read lock again on this thread, which the recursive lock
				// allows.
				if (!this.IsOpen)
				{
					s_trace.TraceWarning($"Device {Identifier} failed to {nameof(GetDriverVersion)} because device was not open");
					return FtdiDriver.FT_STATUS.FT_INVALID_HANDLE;
				}

				FtdiDriver.FT_STATUS result = FtdiDriver.GetDriverVersion(
					m_deviceNode.DeviceHandle,
					out uint driverVersion);

				// On success the packed value is split into its bits 16 to 23, 8 to 15 and 0 to 7,
				// each printed in hex; for example 0x00021218 becomes "2.12.18".
				if (result != FtdiDriver.FT_STATUS.FT_OK)
				{
					return result;
				}

				// set drvierVersionString if driver version receive is valid
				driverVersionString = $"{(driverVersion >> 16 & 0xFF):x}.{(driverVersion >> 8 & 0xFF):x}.{(driverVersion & 0xFF):x}";
				s_trace.TraceVerbose($"Device {Identifier} got driver version [{driverVersionString}]");
				return FtdiDriver.FT_STATUS.FT_OK;
			}
			finally
			{
				m_deviceLock.ExitReadLock();
			}
		}

		#endregion

		#region static methods

		#region methods terminal command help routines
		/// <summary>
		/// Prints every listed instance with its node details and open state, holding the list lock
		/// so the list cannot change while printing.
		/// </summary>
		private static void DevicesCmd()
		{
			lock (s_activeDevices)
			{
				if (s_activeDevices.Count == 0)
				{
					Console.WriteLine("There are no active devices.");
					return;
				}

				foreach (FtdiDeviceCommunication devComm in s_activeDevices)
				{
					Console.WriteLine($@"  [{devComm.m_deviceNode}] is open {devComm.IsOpen} ");
				}
			}
			
		}

		/// <summary>
		/// Opens each listed device whose serial matches, ignoring case, by calling the driver
		/// directly and writing the handle into its node; devices not in the list cannot be opened
		/// from here.
		/// </summary>
		private static void OpenBySerialCmd(UserArgumentValues args)
		{
			string serialToOpen;
			args.GetValueForArgument("FTDISerial", out serialToOpen);

			lock (s_activeDevices)
			{
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					if (deviceComm.Identifier.Equals(serialToOpen, StringComparison.OrdinalIgnoreCase))
					{
						if (!deviceComm.IsOpen)
						{
							// This bypasses OpenDevice, so no driver version check or trace is
							// done and the instance lock is not taken.
							FtdiDriver.FT_STATUS ftStatus = FtdiDriver.OpenBySerialNumber(
								deviceComm.Identifier,
								out deviceComm.m_deviceNode.DeviceHandle);
							if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
							{
								Console.WriteLine($@"Failed to open {serialToOpen} FT_STATUS {ftStatus}");
							}
						}
						else
						{
							Console.WriteLine("Device {0} is already open.", serialToOpen);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the combined line and modem status of each matching device and prints the raw
		/// value together with the named bits.
		/// </summary>
		private static void ModemStatusCmd(UserArgumentValues args)
		{
			string ftdiSerial;
			args.GetValueForArgument("FTDISerial", out ftdiSerial);

			lock (s_activeDevices)
			{
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					if (deviceComm.Identifier.Equals(ftdiSerial, StringComparison.OrdinalIgnoreCase))
					{
						FtdiDriver.FT_STATUS ftStatus = FtdiDriver.GetLineAndModemStatus(
							deviceComm.m_deviceNode.DeviceHandle,
							out uint status);
						if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
						{
							Console.WriteLine($"Failed to get modem status for device {deviceComm.Identifier}");
							// A failure ends the whole command, so later devices with the same
							// serial are not queried.
							return;
						}

						Console.WriteLine($"status for {deviceComm.Identifier} is 0x{status:X8}");

						// Modem signals come from bits 0x10 to 0x80; for example a status of
						// 0x0230 shows CTS and DSR true and the others false.
						bool ctsstatus = (status & 0x10) == 0x10;
						bool dsr = (status & 0x20) == 0x20;
						bool ri = (status & 0x40) == 0x40;
						bool dcd = (status & 0x80) == 0x80;

						// Line status flags come from bits 0x0200 to 0x1000; with the status
						// 0x0230 only OE is true.
						bool oe = (status & 0x0200) == 0x0200;
						bool pe = (status & 0x0400) == 0x0400;
						bool fe = (status & 0x0800) == 0x0800;
						bool bi = (status & 0x1000) == 0x1000;

						Console.WriteLine("Modem status: ");
						Console.WriteLine($"CTS : {ctsstatus}, DSR : {dsr}, RI : {ri}, DCD: {dcd}");

						Console.WriteLine("Line Status: ");
						Console.WriteLine($"OE : {oe}, PE : {pe}, FE : {fe}, BI : {bi}");
					}
				}
			}
		}

		/// <summary>
		/// Asks the driver to cycle the port of each matching device and prints the returned
		/// status, whether or not it succeeded.
		/// </summary>
		private static void CyclePortCmd(UserArgumentValues args)
		{
			string devSerial;
			args.GetValueForArgument("FTDISerial", out devSerial);

			lock (s_activeDevices)
			{
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					if (deviceComm.Identifier.Equals(devSerial, StringComparison.OrdinalIgnoreCase))
					{
						FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.CyclePort(
							deviceComm.m_deviceNode.DeviceHandle);
						Console.WriteLine($"Cycle port command returns {ftdiStatus}");
					}
				}
			}
		}

		/// <summary>
		/// Prints queue counts and event status for each matching device. The counts are printed
		/// even after a failed call, following the error message.
		/// </summary>
		private static void GetStatusCmd(UserArgumentValues args)
		{
			string devSerial;
			args.GetValueForArgument("FTDISerial", out devSerial);

			lock (s_activeDevices)
			{
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					if (deviceComm.Identifier.Equals(devSerial, StringComparison.OrdinalIgnoreCase))
					{
						FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.GetStatus(
							deviceComm.m_deviceNode.DeviceHandle,
							out uint numBytesReceived,
							out uint numBytesTransmitting,
							out FtdiDriver.FT_EVENT_FLAGS eventStatus);

						if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
						{
							Console.WriteLine($"Unable to GetStatus. Error code {ftdiStatus}");
						}

						Console.WriteLine($"Status for device {deviceComm.Identifier} bytes in rx:{numBytesReceived}, bytes in tx:{numBytesTransmitting}, event status {eventStatus}");
					}
				}
			}
		}

		/// <summary>
		/// Resets each matching device through the driver and prints only failures; the stored
		/// handle is left unchanged.
		/// </summary>
		private static void ResetDeviceCmd(UserArgumentValues args)
		{
			string devSerial;
			args.GetValueForArgument("FTDISerial", out devSerial);

			lock (s_activeDevices)
			{
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					if (deviceComm.Identifier.Equals(devSerial, StringComparison.OrdinalIgnoreCase))
					{
						FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.ResetDevice(deviceComm.m_deviceNode.DeviceHandle);
						if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
						{
							Console.WriteLine($"Unable to reset device. Error code {ftdiStatus}");
						}
					}
				}
			}
		}

		/// <summary>
		/// Closes each matching device directly through the driver, outside CloseDevice, so no
		/// instance lock is taken.
		/// </summary>
		private static void CloseDeviceCmd(UserArgumentValues args)
		{
			string devSerial;
			args.GetValueForArgument("FTDISerial", out devSerial);

			lock (s_activeDevices)
			{
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					if (deviceComm.Identifier.Equals(devSerial, StringComparison.OrdinalIgnoreCase))
					{
						// The handle is cleared even when Close fails, as in CloseDevice.
						FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.Close(deviceComm.m_deviceNode.DeviceHandle);
						deviceComm.m_deviceNode.DeviceHandle = IntPtr.Zero;
						if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
						{
							Console.WriteLine($"Unable to close device. Error code {ftdiStatus}");
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the read and write timeouts to every listed device, not one chosen by serial,
		/// and reports the result for each.
		/// </summary>
		private static void SetTimeoutCmd(UserArgumentValues args)
		{
			uint readTimeout;
			if (!args.GetUInt32ValueForArgument("ReadTimeout", out readTimeout))
			{
				Console.WriteLine("Missing read timeout argument");
				return;
			}

			uint writeTimeout;
			// The write timeout is optional; when absent the read timeout is used for both, so
			// "SetTimeout 500" sets 500 ms reads and writes.
			if (!args.GetUInt32ValueForArgument("WriteTimeout", out writeTimeout))
			{
				Console.WriteLine($"No write timeout specified. Using read timeout value {readTimeout}ms");
				writeTimeout = readTimeout;
			}

			lock (s_activeDevices)
			{
				// Closed devices are included, and their driver failures are printed like any
				// other.
				foreach (FtdiDeviceCommunication deviceComm in s_activeDevices)
				{
					FtdiDriver.FT_STATUS ftdiStatus = FtdiDriver.SetTimeouts(
						deviceComm.m_deviceNode.DeviceHandle,
						readTimeout,
						writeTimeout);
					if (ftdiStatus != FtdiDriver.FT_STATUS.FT_OK)
					{
						Console.WriteLine($@"Unable to set timeout for device {deviceComm.Identifier}. Error code {ftdiStatus}");
					}
					else
					{
						Console.WriteLine($@"Device '{deviceComm.Identifier}' set read timeout to {readTimeout}ms, write timeout to {writeTimeout}ms.");
					}
				}
			}
		}

		/// <summary>
		/// Needs any one open device because the version query requires a valid handle; it uses the
		/// first open one in the list.
		/// </summary>
		private static void DriverVersionCmd()
		{
			lock (s_activeDevices)
			{
				// List.Find returns null when no listed device is open, which is handled just
				// below.
				FtdiDeviceCommunication deviceComm = s_activeDevices.Find(dev => dev.IsOpen);
				if (deviceComm == null)
				{
					Console.WriteLine("There must be at least one open active device to determine the driver version...");
					return;
				}

				//make sure device is still open
				if (deviceComm.IsOpen)
				{
					// GetDriverVersion takes the instance read lock while the list lock is held,
					// keeping the list-then-device lock order used elsewhere.
					FtdiDriver.FT_STATUS ftdiStatus = deviceComm.GetDriverVersion(out string driverVersion);
					if (ftdiStatus == FtdiDriver.FT_STATUS.FT_OK)
					{
						Console.WriteLine("Driver version " + driverVersion);
						return;
					}

					Console.WriteLine($"Failed to get driver version: {ftdiStatus}");
				}
				else
				{
					Console.WriteLine("The found open device was no longer open when we came to get the driver version...");
				}
			}
		}

		#endregion

		/// <summary>
		/// Called once from the static constructor; adds an "FTDI" level to the shared interpreter
		/// and attaches each diagnostic command with its arguments.
		/// </summary>
		private static void AddTerminalCommands()
		{
			// FindOrAddLevel lets this level share a name with one registered elsewhere instead of
			// creating a duplicate.
			CmdLevel fdtiLevel = Singleton<Interp>.Instance.FindOrAddLevel("FTDI", "FTDI Library Diagnostics");

			fdtiLevel.AddCmd(new Cmd("Active", "Show active devices", DevicesCmd));
			fdtiLevel.AddCmd(new Cmd("DriverVersion", "Show driver version", DriverVersionCmd));
			fdtiLevel.AddCmd(new Cmd("OpenBySerial", "Open Ftdi device by serial number", OpenBySerialCmd,
				new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
			fdtiLevel.AddCmd(new Cmd("ModemStatus", "Show Modem status and line status", ModemStatusCmd,
				new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
			fdtiLevel.AddCmd(new Cmd("CyclePort", "Cycle the port. Like a USB un/plug", CyclePortCmd,
				new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
			fdtiLevel.AddCmd(new Cmd("GetStatus", "Get device status - chars in Tx/Rx queues, event status", GetStatusCmd,
				new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
			fdtiLevel.AddCmd(new Cmd("ResetDevice", "Reset the device", ResetDeviceCmd,
				new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
			fdtiLevel.AddCmd(new Cmd("CloseDevice", "Close the device", CloseDeviceCmd,
				new MandatoryArgument("FTDISerial", "FTDI serial number e.g. AL74KR38")));
			// The only command with an optional argument; SetTimeoutCmd falls back to the read
			// timeout when no write timeout is given.
			fdtiLevel.AddCmd(
				new Cmd("SetTimeout", "Sets the timeout", SetTimeoutCmd,
					new MandatoryArgument("ReadTimeout", "Read timeout in milliseconds"),
					new OptionalArgument("WriteTimeout", "Write timeout in milliseconds. If not supplied, then the read timeout value will be used.")));
		}

		#endregion
	}

	#endregion
}
