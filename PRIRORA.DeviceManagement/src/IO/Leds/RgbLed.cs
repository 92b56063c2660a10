/*
 * Packs colours into 16-bit words with 4 bits per channel and drives RGB LEDs on a tile. Rgb keeps
 * its packed value in step with its channels. RgbLedColours picks an entry from a full, a dim or a
 * backlight palette. RgbLed turns the base class's state into a main colour, an alternate colour
 * and a state value, and sends each one only when it has changed or a send is forced. Subclasses
 * supply how those three values are written to the tile.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.DeviceManagement.IO.Leds
{
    /// <summary>
    /// Bit format:
    ///     |F |F |F |F |B |B |B |B |G |G |G |G |R |R |R |R |
    /// Where F indicates unused bits which are currently unused, but may 
    /// be used for brightness in the future
    /// </summary>
    public class Rgb
    {
        /// <summary>
        /// Top four bits set and all channels zero; every packed value carries these four bits.
        /// </summary>
        public const ushort Off = 0xf000;

        private byte m_red;
        private byte m_green;
        private byte m_blue;
        /// <summary>
        /// Recomputed by the constructor and by each channel setter, so it always matches the three
        /// channels.
        /// </summary>
        private ushort m_bitValue;

        public Rgb(byte red, byte green, byte blue)
        {
            m_red = red;
            m_green = green;
            m_blue = blue;
            SetBitValue();
        }

        public byte Red
        {
            get => m_red;
            set
            {
                m_red = value;
                SetBitValue();
            }
        }

        public byte Green
        {
            get => m_green;
            set
            {
                m_green = value;
                SetBitValue();
            }
        }

        public byte Blue
        {
            get => m_blue;
            set
            {
                m_blue = value;
                SetBitValue();
            }
        }
        
        private void SetBitValue()
        {
            // Only the low four bits of each channel are kept, so 16 packs as 0. For example, red
            // 15, green 3, blue 0 gives 0xF000 | 0x030 | 0x00F = 0xF03F.
            m_bitValue = (ushort) ((Off) | (m_blue & 0x0f) << 8 | (m_green & 0x0f) << 4 | m_red & 0x0f);
        }

        public ushort GetBitValue() { return m_bitValue; }
    }

    /// <summary>
    /// The three palettes hold fourteen entries in the same order, so one index selects the full,
    /// dim or backlight version of the same colour.
    /// </summary>
    public static class RgbLedColours
    {
        // 0x0BGR is in the range 0x...0 to 0x...F i.e. 0..15. 
        private static readonly Rgb[] s_colours = 
        {
            new Rgb(0, 0, 0),       // B - Black
            new Rgb(15, 15, 15),    // W - White
            new Rgb(15, 0, 0),      // R - Red
            new Rgb(0, 15, 0),      // G - Green
            new Rgb(0, 0, 15),      // L - Blue
            new Rgb(0, 15, 15),     // C - Cyan
            new Rgb(15, 0, 15),     // M - Magenta
            new Rgb(15, 14, 0),     // Y - Yellow
            new Rgb(15, 3, 0),      // S - Orange
            new Rgb(3, 0, 15),      // V - Violet
            new Rgb(4, 15, 1),      // F - chartreuse_Green
            new Rgb(15, 2, 4),      // K - Crimson
            new Rgb(2, 3, 15),      // N - Navy Blue
            new Rgb(0, 0, 0)        // Off
        };
        
        /// <summary>
        /// Used when the status is DimOn; full-palette channels of 15 become 5 here.
        /// </summary>
        private static readonly Rgb[] s_dimColours =
        {
            new Rgb(0, 0, 0),       // B - Black
            new Rgb(5, 5, 5),       // W - White
            new Rgb(5, 0, 0),       // R - Red
            new Rgb(0, 5, 0),       // G - Green
            new Rgb(0, 0, 5),       // L - Blue
            new Rgb(0, 5, 5),       // C - Cyan
            new Rgb(5, 0, 5),       // M - Magenta
            new Rgb(5, 5, 0),       // Y - Yellow
            new Rgb(5, 1, 0),       // S - Orange
            new Rgb(1, 0, 5),       // V - Violet
            new Rgb(1, 5, 0),       // F - chartreuse_Green
            new Rgb(5, 1, 1),       // K - Crimson
            new Rgb(1, 1, 5),       // N - Navy Blue
            new Rgb(0, 0, 0)        // Off
        };
        
        /// <summary>
        /// Lowest channel values, returned by ToTileRgb on a BacklightColour.
        /// </summary>
        private static readonly Rgb[] s_backlightColours =
        {
            new Rgb(0, 0, 0),       // B - Black
            new Rgb(1, 1, 1),       // W - White
            new Rgb(1, 0, 0),       // R - Red
            new Rgb(0, 1, 0),       // G - Green
            new Rgb(0, 0, 1),       // L - Blue
            new Rgb(0, 1, 1),       // C - Cyan
            new Rgb(1, 0, 1),       // M - Magenta
            new Rgb(1, 1, 0),       // Y - Yellow
            new Rgb(2, 1, 0),       // S - Orange
            new Rgb(1, 0, 3),       // V - Violet
            new Rgb(1, 2, 1),       // F - chartreuse_Green
            new Rgb(2, 1, 1),       // K - Crimson
            new Rgb(1, 1, 2),       // N - Navy Blue
            new Rgb(0, 0, 0)        // Off
        };

        public static Rgb ToTileRgb(this LedColourType colour)
        {
            return s_colours[PaletteIndex(colour)];
        }
        public static Rgb ToTileDimRgb(this LedColourType colour)
        {
            return s_dimColours[PaletteIndex(colour)];
        }
        public static Rgb ToTileRgb(this BacklightColour backlightColour)
        {
            // Backlight values up to and including Black index the palette by their numeric value.
            // Any higher value falls back to the last entry, which packs as 0xF000.
            return s_backlightColours[backlightColour <= BacklightColour.Black ? (int) backlightColour : s_backlightColours.Length - 1];
        }

        /// <summary>
        /// LedColourType numbers the palette's colours Off (black) to Orange as the palette does;
        /// any other colour is shown as Off, the last entry.
        /// </summary>
        private static int PaletteIndex(LedColourType colour)
        {
            return colour <= LedColourType.Orange ? (int) colour : s_colours.Length - 1;
        }
        
        [Conditional("DEBUG")]
        private static void ObjectInvariant()
        {
        }
    }

    public abstract class RgbLed : TileLed
    {
        private Rgb m_customMainRgb;

        // TileRgbLed state
        private Rgb m_lastMainRgbSentToTile;
        /// <summary>
        /// Null until the first send, so the first pass always sends. Comparison is by reference,
        /// and palette lookups return shared instances, so asking for the same palette colour again
        /// matches and nothing is re-sent.
        /// </summary>
        private Rgb m_lastAltRgbSentToTile;
        /// <summary>
        /// When true, backlit mode shows the backlight version of the base colour instead of the
        /// device manager's shared backlight colour.
        /// </summary>
        private readonly bool m_backlightColourFollowsBaseColour;
        private byte? m_lastLedValueSentToTile;

        protected RgbLed(PriroraDevice tile, int num, bool backlightColourFollowsBaseColour = false)
            : base(tile, num)
        {
            m_backlightColourFollowsBaseColour = backlightColourFollowsBaseColour;
        }


        #region Vital Product Data 
        /// <summary>
        /// SendMainBrightness leads to the combined send here. SendAltBrightness does something
        /// only if a subclass overrides it.
        /// </summary>
        public override void Resend()
        {
            lock (m_lockObject)
            {
                SendMainBrightness(true);
                SendAltBrightness(true);
                SendLedStatusBacklightColourAndBrightness(true);
            }
        }
        #endregion 

        #region Process backlight
        protected sealed override void SendBacklightState(bool forceSend = false)
        {
            SendLedStatusBacklightColourAndBrightness(forceSend);
        }
        #endregion
        #region Process Flags
        protected sealed override void SendLedStatus(bool forceSend = false)
        {
            SendLedStatusBacklightColourAndBrightness(forceSend);
        }
        #endregion

        #region Process Colours
        protected sealed override void SendMainColour(bool forceSend = false)
        {
            SendLedStatusBacklightColourAndBrightness(forceSend);
        }

        protected sealed override void SendAltColour(bool forceSend = false)
        {
            SendLedStatusBacklightColourAndBrightness(forceSend);
        }

        protected sealed override void SendBaseColour(bool forceSend = false)
        {
            SendLedStatusBacklightColourAndBrightness(forceSend);
        }
        #endregion
        #region Process Levels
        /// <summary>
        /// Brightness is never sent as a level; a main brightness of 0 only turns the sent state to
        /// Off.
        /// </summary>
        public sealed override bool SupportsVariableBrightness => false;

        protected override void SendMainBrightness(bool forceSend = false)
        {
            SendLedStatusBacklightColourAndBrightness(forceSend);
        }
        #endregion

        /// <summary>
        /// Compared by reference, so a new Rgb with the same channels still counts as a change and
        /// is sent. Passing null goes back to the palette colour.
        /// </summary>
        public void SetMainCustomRgb(Rgb customRgb)
        {
            lock (m_lockObject)
            {
                if (customRgb != m_customMainRgb)
                {
                    m_customMainRgb = customRgb;
                    SendLedStatusBacklightColourAndBrightness(false);
                }
            }
        }
        
        protected abstract void SendMainRgbToTile(Rgb rgbColour);
        protected abstract void SendAltRgbToTile(Rgb rgbColour);
        protected abstract void SendLedValueToTile(byte ledValue);

        private void SendLedStatusBacklightColourAndBrightness(bool forceSend)
        {
            lock (m_lockObject)
            {
                Rgb newMainRgb;
                Rgb newAltRgb;
                byte newTileLedValue;

                if (DisplayAsBacklit)
                {
                    // Backlight colour can either be a forced colour, or match the base colour
                    if (m_backlightColourFollowsBaseColour)
                    {
                        newMainRgb = PriroraDeviceManager.BacklightColourRgb;
                        // The default base colour counts as no base colour, so the shared
                        // backlight colour is kept.
                        if (BaseColour != default(LedColourType))
                        {
                            BacklightColour backlight = LedColourTypeHelper.GetBacklightColourFromLedColourType(BaseColour);
                            newMainRgb = backlight.ToTileRgb();
                        }
                        newAltRgb = newMainRgb;
                    }
                    else
                    {
                        newMainRgb = PriroraDeviceManager.BacklightColourRgb;
                        newAltRgb = newMainRgb;
                    }
                    
                    // Always set backlight flags to 'on'. Brightness controls backlight colour
                    newTileLedValue = 1;
                }
                else
                {
                    // Colours are chosen from the requested status, while the sent state uses the
                    // adjusted one. This way DimOn keeps the dim palette but is sent as On, a
                    // value GetTileLedValueFromLedStatus can map.
                    var ledStatus = LedStatus;
                    var actualLedStatus = ledStatus;

                    // Zero main brightness outranks every status, flashing included. For example,
                    // Pulse at 0% is sent as Off, while the colours are still worked out and sent.
                    if (MainBrightnessPercentage == 0)
                    {
                        actualLedStatus = LedStatus.Off;
                    }
                    else if (ledStatus == LedStatus.Pulse)
                    {
                        actualLedStatus = LedStatus.Flash;
                    }
                    else if (ledStatus == LedStatus.PulseFast)
                    {
                        actualLedStatus = LedStatus.FlashFast;
                    }
                    else if (ledStatus == LedStatus.DimOn)
                    {
                        actualLedStatus = LedStatus.On;
                    }
                    
                    // A custom main colour replaces the palette colour in every status, DimOn
                    // included, and leaves the alternate colour alone.
                    newMainRgb = m_customMainRgb ?? (ledStatus == LedStatus.DimOn 
                                                 ? MainColour.ToTileDimRgb() 
                                                 : MainColour.ToTileRgb()  );

                    newAltRgb = ledStatus == LedStatus.DimOn 
                        ? AltColour.ToTileDimRgb() 
                        : AltColour.ToTileRgb();
                    
                    newTileLedValue = TileLed.GetTileLedValueFromLedStatus(actualLedStatus);
                }

                // Main colour, alternate colour and state are compared separately, so changing
                // only one colour sends a single message.
                var sameMainColour = newMainRgb == m_lastMainRgbSentToTile;
                if (!sameMainColour || forceSend)
                {
                    m_lastMainRgbSentToTile = newMainRgb;
                    SendMainRgbToTile(newMainRgb);
                }

                var sameAltColour = newAltRgb == m_lastAltRgbSentToTile;
                if (!sameAltColour || forceSend)
                {
                    m_lastAltRgbSentToTile = newAltRgb;
                    SendAltRgbToTile(newAltRgb);
                }

                var sameLedValue = m_lastLedValueSentToTile == newTileLedValue;
                if (!sameLedValue || forceSend)
                {
                    m_lastLedValueSentToTile = newTileLedValue;
                    SendLedValueToTile(newTileLedValue);
                }
            }
        }
    }
}
