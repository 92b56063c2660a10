/*
 * Draws on one display, chosen by the index given at construction, by building DrawCyrefenBlock
 * messages and queuing them on the device. Bitmaps, digits and meters go through the shared
 * CyrefenImageManager by string image id. Boxes, colour and text are encoded here as a sub-command
 * byte followed by the display index and parameters. Overlay object switching carries no display
 * index. Where coordinates fit in a byte, a shorter message form is used.
 */
using System.Diagnostics;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.EvratixDisplay
{
	public class QuanoVia
	{
		static readonly SeverityTraceSource s_trace = new SeverityTraceSource("QuanoVia");

		public const int RefreshRate = 25;
		/// <summary>
		/// 1000 / 25 gives a 40 ms period.
		/// </summary>
		public const int RefeshPeriod = 1000 / RefreshRate;
		public ushort Width { get; }

		public ushort Height { get; }

		private readonly PriroraDevice m_priroraDevice;
		private readonly byte m_DisplayIndex;
		private readonly CyrefenImageManager m_bitmapManager;

		public QuanoVia(PriroraDevice priroraDevice, byte displayIndex, CyrefenImageManager bitmapManager, ushort width, ushort height)
		{
			PriroraAssert.Assert(Options.Options.SupportsQuanoVia, "Platform doesn't support Cyrefen displays");
			Width = width;
			Height = height;
			m_priroraDevice = priroraDevice;
			m_DisplayIndex = displayIndex;
			m_bitmapManager = bitmapManager;
		}

		public void DrawBitmap(byte x, byte y, string imageId)
		{
			m_bitmapManager.DrawCyrefenImage(x, y, m_DisplayIndex, imageId);
		}

		// The graphics objects overlaid on the display may be switched on and off with this.
		public void SetGraphicObject(byte objectId, bool enabled)
		{
			var message = TxMessage.Allocate((byte)MsgOut.DrawCyrefenBlock);
			message.AddByte(18);
			message.AddByte(objectId);
			message.AddByte((byte)(enabled ? 1 : 0));
			message.End();
			// Keyed by object id alone, with no display index, so the same id on two displays
			// shares one key.
			m_priroraDevice.QueueForSend($"GraphicsObject{objectId}", message);
		}

		public void DrawNumber(byte x, byte y, int number)
		{
			// D2 pads to at least two digits: 7 gives "07", 123 gives "123", and -5 gives "-05",
			// whose '-' is also looked up as an image.
			string numString = $"{number:D2}";
			var newX = x;
			foreach (var c in numString)
			{
				var key = $"{c}";
				m_bitmapManager.DrawCyrefenImage(newX, y, m_DisplayIndex, key);
				// Each digit advances x by its own image width, so digits may have different
				// widths. The byte cast wraps if the run goes past 255. An unregistered digit
				// throws here, even though DrawCyrefenImage skips it silently.
				newX += (byte)m_bitmapManager.GetCyrefenImageWidth(key);
			}
		}

		public void DrawMeter(byte x, byte y, int number)
		{
			// Meter images are looked up as meter00, meter05 and so on, and a value above 99 gives
			// a three-digit key such as meter100.
			var key = $"meter{number:D2}";
			m_bitmapManager.DrawCyrefenImage(x, y, m_DisplayIndex, key);
		}

		public void DrawBox(ushort x, ushort y, ushort width, ushort height, LedColourType colour, string msgKey)
		{
			var converted = colour.ToRgb565();
			s_trace.TraceEvent(TraceEventType.Verbose, 0,
				$"Converted colour {colour} to {converted}");

			// Only this overload appends the display index to the caller's key, so "bg" on display
			// 1 is queued as "bg1".
			DrawBox(x, y, width, height, converted,  $"{msgKey}{m_DisplayIndex}");
		}

		public void DrawBox(ushort x, ushort y, ushort width, ushort height, ushort cyrefenColour, string msgKey)
		{

			// Computed in int so that x + width cannot wrap: x = 100 with width = 200 gives x2 =
			// 299, which selects the ushort form. A zero width gives x2 = x - 1.
			int x2 = x + width - 1, y2 = y + height - 1;
			// If x, y, x2, y2 are all within 0...255 then we can use a shorter command
			bool fitsInByte = x <= byte.MaxValue && y <= byte.MaxValue && x2 <= byte.MaxValue && y2 <= byte.MaxValue;
			var message = TxMessage.Allocate((byte)MsgOut.DrawCyrefenBlock);
			if (fitsInByte)
			{
				message.AddByte(13);
			}
			else
			{
				message.AddByte(12);
			}

			message.AddByte(m_DisplayIndex);

			if (fitsInByte)
			{
				message.AddByte((byte)x);
				message.AddByte((byte)x2);
				message.AddByte((byte)y);
				message.AddByte((byte)y2);
			}
			else
			{
				// x and y already fit in a ushort, so only the far corner can exceed it, reaching
				// at most 65535 + 65535 - 1.
				if (x2 > ushort.MaxValue || y2 > ushort.MaxValue)
				{
					s_trace.TraceEvent(TraceEventType.Warning,
						"DrawBox value has overflowed maximum ushort value. Clipping to ushort.MaxValue");
				}
				var x2Ushort = x2 > ushort.MaxValue ? ushort.MaxValue : (ushort)x2;
				var y2Ushort = y2 > ushort.MaxValue ? ushort.MaxValue : (ushort)y2;

				message.AddUShort(x);
				message.AddUShort(x2Ushort);
				message.AddUShort(y);
				message.AddUShort(y2Ushort);
			}

			message.AddUShort(cyrefenColour);
			message.End();

			m_priroraDevice.QueueForSend(msgKey, message);
		}

		// Changes the colour sent to a display
		public void SetColour(LedColourType colour)
		{
			var converted = colour.ToRgb565();
			s_trace.TraceEvent(TraceEventType.Verbose, 0,
				$"Converted colour {colour} to {converted}");

			SetColour(converted);
		}

		public void SetColour(ushort colour)
		{
			// The tick count makes the key differ between calls made in different ticks, so
			// repeated colour changes are queued under separate keys.
			var key = $"SetColour{m_DisplayIndex}{colour}{EnvironmentEx.TickCount64}";
			var message = TxMessage.Allocate((byte)MsgOut.DrawCyrefenBlock);
			message.AddByte(11);
			message.AddByte(m_DisplayIndex);
			message.AddUShort(colour);
			message.End();
			m_priroraDevice.QueueForSend(key, message);
			s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Setting colour to {colour}");
		}

		public void DrawTextToDisplay(ushort x, ushort y, string text, NcGraphicsFont font)
		{
			// As in SetColour, the tick count in the key keeps calls made at different times
			// apart.
			var key = $"DrawText{m_DisplayIndex}{EnvironmentEx.TickCount64}";
			bool fitsInByte = x <= byte.MaxValue && y <= byte.MaxValue;
			var cmd = fitsInByte ? (byte) DisplayTextMsgParams.DrawByteTextToSpecificDisplay :  (byte) DisplayTextMsgParams.DrawUShortTextToSpecificDisplay;
			// The text is cut to what the frame's payload (at most 255 bytes) leaves after the
			// command, display, font, coordinates and length.
			int maxLength = byte.MaxValue - (fitsInByte ? 6 : 8);
			// A 300-character string with byte coordinates is cut to 249 characters, and that
			// length fits the single length byte.
			var strLen = (byte)(text.Length > maxLength ? maxLength : text.Length);
			var message = TxMessage.Allocate((byte)MsgOut.DrawCyrefenBlock);
			message.AddByte(cmd);
			message.AddByte(m_DisplayIndex);
			message.AddByte((byte)font);
			if (fitsInByte)
			{
				message.AddByte((byte)x);
				message.AddByte((byte)y);
			}
			else
			{
				message.AddUShort(x);
				message.AddUShort(y);
			}
			message.AddByte(strLen);
			for (int i = 0; i < strLen; i++)
			{
				// Each UTF-16 char keeps only its low 8 bits.
				message.AddByte((byte) text[i]);
			}
			message.End();
			m_priroraDevice.QueueForSend(key, message);
		}
	}
}
