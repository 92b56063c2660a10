/*
 * Checks how the running program drives tile screens. It fakes tiles through TileManager
 * FakeATile, feeds their display controls values through Prepare and Display, and reads back the
 * frames each fake tile connection recorded. Payloads strips each recorded frame down to its
 * payload, and Sent, SentStarting and WaitSent match payloads exactly or by prefix, waiting where
 * frames go out later. Bitmap565 writes a 16-bit RGB565 BMP so the image reader can be checked
 * against known pixels. Each test fakes its own serial, so SingleOrDefault finds exactly one tile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.DeviceManagement;
using PRIRORA.DravaTra;
using PRIRORA.EvratixDisplay;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.NucleusXGraphics;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    /// <summary>
    /// The tiles' screens at the running program: fake tiles (FakeATile; type ids 32 PRIRORA 12
    /// with NucleusX strip screens, 33 PRIRORA 12 V2 with the UF1 small and large screens, 34
    /// PRIRORA 2, the first of which has the plugin tile screen) and the frames they get.
    /// </summary>
    public class DisplayTests
    {
        /// <summary>
        /// Code bytes that Payloads matches against the second byte of each recorded frame.
        /// </summary>
        private const byte DisplayBlock = 100;
        private const byte ImageMemory = 101;
        private const byte PluginTileObject = 102;
        private const byte ScreenObject = 103;

        /// <summary>
        /// Fakes a tile of the given type and serial, waits until the device manager lists it, then
        /// waits for the display-block frame whose payload is the single byte 0, so the test starts
        /// only once that frame has gone out.
        /// </summary>
        private static EvratixTile FakeTile(string serial, int typeId)
        {
            ProgramFixture.Run($"TileManager FakeATile {typeId} {serial}");
            EvratixTile tile = null;
            Assert.True(SimulatedDevices.WaitFor(() => (tile = PriroraDeviceManager.Instance.Devices().OfType<EvratixTile>().SingleOrDefault(device => device.Serial == serial)) != null));
            Assert.True(SimulatedDevices.WaitFor(() => Sent(tile, DisplayBlock, 0)));
            return tile;
        }

        /// <summary>
        /// A frame is 0xFF, code, length, then the payload, so frame[2] bytes from index 3 form the
        /// payload and anything after it, such as a sum byte, is dropped; e.g. FF 63 02 34 12 AB
        /// gives 34 12.
        /// </summary>
        private static IEnumerable<byte[]> Payloads(EvratixTile tile, byte code) =>
            ((TestFakeTileConnection)tile.Connection.DeviceCommunication).SentFrames.Where(frame => frame[1] == code).Select(frame => frame.Skip(3).Take(frame[2]).ToArray());

        private static bool Sent(EvratixTile tile, byte code, params byte[] payload) => Payloads(tile, code).Any(sent => sent.SequenceEqual(payload));

        private static bool SentStarting(EvratixTile tile, byte code, params byte[] start) => Payloads(tile, code).Any(sent => sent.Take(start.Length).SequenceEqual(start));

        /// <summary>
        /// Polls Sent through SimulatedDevices.WaitFor with 5000 as its limit, because frames may
        /// go out after the call that causes them.
        /// </summary>
        private static bool WaitSent(EvratixTile tile, byte code, params byte[] payload) => SimulatedDevices.WaitFor(() => Sent(tile, code, payload), 5000);

        /// <summary>
        /// The display control prepared as valid (or as given) and shown the value.
        /// </summary>
        private static void Show(EvratixTile tile, string controlName, ValueEventArgs value, PrepareEventArgs prepare = null)
        {
            // First throws if the tile has no control of that name.
            var control = tile.Controls.First(c => c.Id.Name == controlName);
            // Prepare always runs before Display; passing a null value only prepares the control.
            control.Prepare(prepare ?? new PrepareEventArgs { OutputValid = OutputValidity.Valid });
            if (value != null)
            {
                control.Display(value);
            }
        }

        /// <summary>
        /// Each character becomes its UTF-16 code unit cut to one byte, so only characters up to
        /// 255 keep their value.
        /// </summary>
        private static byte[] Text(string text) => text.Select(c => (byte)c).ToArray();

        /// <summary>
        /// Writes a 14-byte file header and a 124-byte info header, so pixel data starts at byte
        /// 138.
        /// </summary>
        private static byte[] Bitmap565(int width, int height, ushort[] pixels)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Rows are padded to a multiple of 4 bytes: width 3 gives 6 pixel bytes and (6+3)/4*4
            // = 8, so each row gets 2 padding bytes.
            var rowBytes = (width * 2 + 3) / 4 * 4;
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(138 + rowBytes * height);
            writer.Write(0);
            writer.Write(138);
            writer.Write(124);
            writer.Write(width);
            // The height is positive, which BMP reads as the bottom row stored first.
            writer.Write(height);
            writer.Write((short)1);
            writer.Write((short)16);
            // Compression 3 means the pixel layout comes from the three masks written below.
            writer.Write(3);
            writer.Write(rowBytes * height);
            // Resolution and palette counts, left at zero.
            writer.Write(new byte[16]);
            writer.Write(0xF800);
            writer.Write(0x07E0);
            writer.Write(0x001F);
            // Pads the info header from the 52 bytes written so far up to 124.
            writer.Write(new byte[124 - 52]);
            for (var row = 0; row < height; row++)
            {
                for (var x = 0; x < width; x++)
                {
                    // BinaryWriter writes each ushort low byte first.
                    writer.Write(pixels[row * width + x]);
                }
                writer.Write(new byte[rowBytes - width * 2]);
            }
            return stream.ToArray();
        }

        [Fact]
        public void CyrefenImageReadsAnRgb565BitmapWithoutRowPaddingTopRowFirst()
        {
            var path = Path.Combine(ProgramFixture.Home, "image.bmp");
            // The second row given, 0xF800, 0x07E0, 0x001F, is stored last and so is the image's
            // top row.
            File.WriteAllBytes(path, Bitmap565(3, 2, new ushort[] { 1, 2, 3, 0xF800, 0x07E0, 0x001F }));

            var image = CyrefenImage.GetCyrefenImage(path);
            var placeholder = CyrefenImage.GetCyrefenImage(Path.Combine(AppContext.BaseDirectory, "Images", "DigitMinus.bmp"));

            // The reader's output runs top row first, with padding dropped and each pixel low byte
            // first; e.g. 0xF800 becomes 0x00, 0xF8.
            var expected = new byte[] { 0x00, 0xF8, 0xE0, 0x07, 0x1F, 0x00, 1, 0, 2, 0, 3, 0 };
            Assert.Equal(3u, image.Width);
            Assert.Equal(2u, image.Height);
            Assert.Equal(expected, image.GetPixelData());
            // The checksum is the base64 of the SHA-256 of exactly those 12 pixel bytes.
            Assert.Equal(Convert.ToBase64String(SHA256.HashData(expected)), image.PixelChecksum);
            // 10 × 16 pixels at 2 bytes each, which is 320 bytes.
            Assert.Equal(10u * 16u * 2u, placeholder.PixelDataLength);
        }

        [Fact]
        public void AFakeTileGetsItsScreensInitialisedItsImagesPackedAndSentAndItsDisplayFramesOnStart()
        {
            // Type 33 carries both UF1 screens.
            var tile = FakeTile("FAKESCREENS", 33);

            // Eleven digit images of 320 bytes, packed one after another (offsets in pixels) and
            // sent in blocks of at most 128 bytes.
            Assert.True(SimulatedDevices.WaitFor(() => Payloads(tile, ImageMemory).Count() == 33));
            // 320 bytes go as 128, 128 and 64, so each image takes 3 blocks and there are 33 in
            // all; each payload starts with a 4-byte offset, low byte first, so the lengths are 4
            // + 128 = 132 and 4 + 64 = 68.
            var blocks = Payloads(tile, ImageMemory).ToList();
            Assert.Contains(blocks, block => block.Length == 132 && block.Take(4).SequenceEqual(new byte[] { 0, 0, 0, 0 }));
            // Offsets count 2-byte pixels: image 0's third block starts at byte 256, which is
            // pixel 128, and holds 64 bytes.
            Assert.Contains(blocks, block => block.Length == 68 && block.Take(4).SequenceEqual(new byte[] { 128, 0, 0, 0 }));
            // Image 1 starts at byte 320, pixel 160; image 10, the eleventh, starts at 10 × 160 =
            // 1600 = 0x0640.
            Assert.Contains(blocks, block => block.Take(4).SequenceEqual(new byte[] { 160, 0, 0, 0 }));
            Assert.Contains(blocks, block => block.Take(4).SequenceEqual(new byte[] { 0x40, 0x06, 0, 0 }));
            // The large screen's timecode, hidden and blank.
            Assert.True(WaitSent(tile, ScreenObject, new byte[] { 1, 25, 0 }.Concat(new byte[10]).ToArray()));
        }

        [Fact]
        public void QuanoViaFramesItsDrawingCommandsForItsScreen()
        {
            // Type 32 has the NucleusX strip screens; index 0 is the first of them.
            var tile = FakeTile("FAKEQUANOVIA", 32);
            var screen = tile.QuanoViaAtIndex(0);

            screen.DrawBox(1, 2, 3, 4, LedColourType.Red, "box");
            screen.DrawBox(300, 0, 10, 1, (ushort)0x1234, "wide box");
            screen.SetColour(LedColourType.White);
            screen.DrawTextToDisplay(5, 6, "Hi", NcGraphicsFont.DEJAVU_SANS_BOLD_10);
            screen.DrawNumber(10, 20, 7);
            screen.SetGraphicObject(3, true);

            // DrawBox(1, 2, 3, 4) is sent as first and last column 1 and 3 and first and last row
            // 2 and 5, i.e. start + size - 1, followed by red as 0xF800 low byte first.
            Assert.True(WaitSent(tile, DisplayBlock, 13, 0, 1, 3, 2, 5, 0x00, 0xF8));
            // A box at x 300 needs 16-bit coordinates, so it goes under 12 instead of 13: 0x012C =
            // 300, 0x0135 = 309, rows 0 and 0, then colour 0x1234.
            Assert.True(WaitSent(tile, DisplayBlock, 12, 0, 0x2C, 0x01, 0x35, 0x01, 0, 0, 0, 0, 0x34, 0x12));
            // SetColour(White) sends 0xFFFF.
            Assert.True(WaitSent(tile, DisplayBlock, 11, 0, 0xFF, 0xFF));
            // After the byte 4 come x 5, y 6, the text length 2 and the two characters.
            Assert.True(WaitSent(tile, DisplayBlock, 15, 0, 4, 5, 6, 2, (byte)'H', (byte)'i'));
            // A text too long for one frame is cut to what the frame holds after its header.
            screen.DrawTextToDisplay(300, 6, new string('x', 300), NcGraphicsFont.DEJAVU_SANS_BOLD_10);
            // Under 14, the 16-bit form, the header takes 8 bytes, so a 255-byte payload (the most
            // one length byte allows) has room for 255 - 8 = 247 characters, the count found at
            // index 7.
            Assert.True(SimulatedDevices.WaitFor(() => Payloads(tile, DisplayBlock).Any(payload => payload.Length == 255 && payload[0] == 14 && payload[7] == 247), 5000));
            // "07": the digit images 0 and 7 drawn from their places in the image memory.
            Assert.True(WaitSent(tile, DisplayBlock, 17, 0, 10, 19, 20, 35, 0, 0, 0, 0));
            // The second digit follows at x 20 to 29, taken from offset 0x0460 = 1120 = 7 × 160
            // pixels, which is digit 7's image.
            Assert.True(WaitSent(tile, DisplayBlock, 17, 0, 20, 29, 20, 35, 0x60, 0x04, 0, 0));
            // SetGraphicObject(3, true) sends object 3, then 1 for true.
            Assert.True(WaitSent(tile, DisplayBlock, 18, 3, 1));
        }

        [Fact]
        public void PluginTileScreenShowsItsLayoutStringsAndExtendedFunctionsLedRing()
        {
            // Only one of the type-34 tiles has the plugin tile screen, so the search takes the
            // tile that has the GraphicsMode control and has already had its first display block.
            ProgramFixture.Run("TileManager FakeATile 34 FAKEPLUGIN");
            EvratixTile tile = null;
            Assert.True(SimulatedDevices.WaitFor(() => (tile = PriroraDeviceManager.Instance.Devices().OfType<EvratixTile>()
                .FirstOrDefault(device => device.Controls.Any(c => c.Id.Name == "Evratix.Pic.Screen.Display.GraphicsMode") && Sent(device, DisplayBlock, 0))) != null));

            Show(tile, "Evratix.Pic.Screen.Display.GraphicsMode", EnumValueEventArgs<NcUc1GraphicsMode>.GetEnumValueEventArgs(NcUc1GraphicsMode.CHANNEL_TYPE_MENU_ESC));
            Show(tile, "Evratix.Pic.Screen.Display.TopString", new TextValueEventArgs("EQ 4K"));
            Show(tile, "Evratix.Pic.Screen.Display.CompMenuStrings", new StringListValueEventArgs(new[] { "RATIO", "ATTACK", "RELEASE" }));
            Show(tile, "Evratix.Pic.Screen.ExtendedFunctionsPositionControl", new RealValueEventArgs(0.5));

            // Each control's payload starts with its own byte: 0 for graphics mode, 1 for the top
            // string, 4 for the menu strings and 13 for the ring.
            Assert.True(WaitSent(tile, PluginTileObject, 0, 1, 0));
            Assert.True(WaitSent(tile, PluginTileObject, new byte[] { 1 }.Concat(Text("EQ 4K")).ToArray()));
            // RATIO is followed by zeros up to 14 bytes before ATTACK begins; only this start of
            // the payload is matched.
            Assert.True(SimulatedDevices.WaitFor(() => SentStarting(tile, PluginTileObject, new byte[] { 4 }.Concat(Text("RATIO")).Concat(new byte[9]).Concat(Text("ATTACK")).ToArray())));
            // Half the ring: five LEDs on, the sixth at the higher dim level, the text LED on.
            Assert.True(WaitSent(tile, PluginTileObject, 13, 0xFF, 0x0B, 0xC0));
        }

        [Fact]
        public void Uf1SmallScreenShowsItsLayoutStringsMeterAndLowZone()
        {
            // Small-screen payloads start with 0, large-screen ones with 1.
            var tile = FakeTile("FAKEUF1SMALL", 33);
            const string prefix = "Evratix.Uf1.SmallDisplay";

            Show(tile, prefix + ".LayerOption", EnumValueEventArgs<LayerOption>.GetEnumValueEventArgs(LayerOption.HuiChannelMode));
            Show(tile, prefix + ".HuiLayoutSubMode", EnumValueEventArgs<NcGraphicsHuiLayoutSubMode>.GetEnumValueEventArgs(NcGraphicsHuiLayoutSubMode.Normal));
            Show(tile, prefix + ".LowString", new TextValueEventArgs("Bass"));
            Show(tile, prefix + ".HuiMcuMeter", new RealValueEventArgs(0.0));
            Show(tile, prefix + ".LowZoneMode", EnumValueEventArgs<NucleusXGraphicsLowZoneMode>.GetEnumValueEventArgs(NucleusXGraphicsLowZoneMode.Bar));
            // LowBarValue is prepared with DisplayAs DawLedRing, matching the ring value it is
            // then shown.
            Show(tile, prefix + ".LowBarValue", new DawLedRingValueEventArgs(0x23), new PrepareEventArgs { OutputValid = OutputValidity.Valid, DisplayAs = DisplayAs.DawLedRing });

            Assert.True(WaitSent(tile, ScreenObject, 0, 0, 1, 1));
            Assert.True(WaitSent(tile, ScreenObject, new byte[] { 0, 14, 0 }.Concat(Text("Bass")).ToArray()));
            // Only the meter's form is checked: item 9 followed by two equal bytes above zero.
            Assert.True(SimulatedDevices.WaitFor(() => Payloads(tile, ScreenObject).Any(sent => sent.Length == 4 && sent[1] == 9 && sent[2] > 0 && sent[3] == sent[2])));
            Assert.True(WaitSent(tile, ScreenObject, 0, 13, 4));
            Assert.True(WaitSent(tile, ScreenObject, 0, 15, 0x07, 0x00));
        }

        [Fact]
        public void Uf1LargeScreenShowsTimecodeEqCurveRtaAndLissajous()
        {
            // Timecode and EQ curve go to the large screen, whose payloads start with 1.
            var tile = FakeTile("FAKEUF1LARGE", 33);
            const string prefix = "Evratix.Uf1.LargeDisplay";

            Show(tile, prefix + ".Timecode", new TextValueEventArgs("01:02:03:04"));
            Show(tile, prefix + ".EQCurve", new EQCurveDataValueEventArgs(new[] { 0f, 0f }),
                new EQCurveDataPrepareEventArgs { OutputValid = OutputValidity.Valid, SuggestedMinDb = -10, SuggestedMaxDb = 10, MinFrequency = 20, MaxFrequency = 20000 });
            // Item 25 now carries the shown timecode, where the start-up test saw it hidden and
            // blank.
            Assert.True(WaitSent(tile, ScreenObject, 1, 25, 0, 0x00, 0x7E, 0x0D, 0x7E, 0xB7, 0x7E, 0x9F, 0x7E, 0xCC, 0x00));
            // The curve at 0 dB, half way up the 0 to 200 scale, in two packets.
            Assert.True(WaitSent(tile, ScreenObject, 1, 34, 1, 100));
            Assert.True(WaitSent(tile, ScreenObject, new byte[] { 1, 34, 0, 1 }.Concat(Enumerable.Repeat((byte)100, 249)).ToArray()));

            Show(tile, prefix + ".MeterPluginMode", LedValueEventArgs.On);
            Show(tile, prefix + ".MeterPluginLayoutSubMode", EnumValueEventArgs<NcGraphicsMeterPluginLayoutSubMode>.GetEnumValueEventArgs(NcGraphicsMeterPluginLayoutSubMode.RtaMeter));
            Show(tile, prefix + ".RtaScaleTop", EnumValueEventArgs<MeterPluginRtaScaleTop>.GetEnumValueEventArgs(MeterPluginRtaScaleTop.N20));
            Show(tile, prefix + ".RtaScaleBottom", EnumValueEventArgs<MeterPluginRtaScaleBottom>.GetEnumValueEventArgs(MeterPluginRtaScaleBottom.Min62));
            // The RTA sub-mode goes under item 0, and the scale under item 42 as the magnitudes of
            // -20 and -62 dB.
            Assert.True(WaitSent(tile, ScreenObject, 1, 0, 4, 3));
            Assert.True(WaitSent(tile, ScreenObject, 1, 42, 20, 62));
            Show(tile, prefix + ".RtaMeter", new RealValueEventArgs(-30));
            // Each band's level (30 dB down) and peak (0) against the -20 to -62 dB scale.
            Assert.True(WaitSent(tile, ScreenObject, new byte[] { 1, 34, 0, 3 }.Concat(Enumerable.Repeat(new byte[] { 152, 200 }, 31).SelectMany(pair => pair)).ToArray()));

            Show(tile, prefix + ".MeterPluginLayoutSubMode", EnumValueEventArgs<NcGraphicsMeterPluginLayoutSubMode>.GetEnumValueEventArgs(NcGraphicsMeterPluginLayoutSubMode.DigitalMeter));
            Show(tile, prefix + ".CorrelationMeter", new RealValueEventArgs(0.5));
            // The Lissajous graph's first block carries the stereo balance and the correlation.
            Assert.True(SimulatedDevices.WaitFor(() => SentStarting(tile, ScreenObject, 1, 34, 0, 2, 0, 24), 5000));
            // Checked without waiting, after the wait for the first block.
            Assert.True(SentStarting(tile, ScreenObject, 1, 34, 34));
        }

        [Fact]
        public void TestModeClearsTheScreenAndDrawsItsBorderAndBarsAndLeavingItResends()
        {
            var tile = FakeTile("FAKEUF1TEST", 33);
            // The test waits until TileInfo SHOW lists the tile's instance id before entering test
            // mode.
            Assert.True(SimulatedDevices.WaitFor(() => ProgramFixture.Run("TileInfo SHOW").Split('\n').Any(line => line.Trim() == tile.InstanceId.ToString())));
            // Counts the layout frames already sent (small screen, item 0) so that a resend can be
            // seen afterwards.
            var layouts = Payloads(tile, ScreenObject).Count(sent => sent[0] == 0 && sent[1] == 0);
            try
            {
                ProgramFixture.Run("TileConfig TEST Test");

                // Test mode first clears the whole screen with a type-13 box covering columns 0 to
                // 127 and rows 0 to 159.
                Assert.True(WaitSent(tile, DisplayBlock, 13, 0, 0, 127, 0, 159, 0x04, 0x21));
                // A box whose rows run from 0 to 0 is the border's top line.
                Assert.True(SimulatedDevices.WaitFor(() => SentStarting(tile, DisplayBlock, 13, 0, 0, 127, 0, 0), 5000));
                // A bar from column 1 to 23 and row 52 to 158, matched by its start only.
                Assert.True(SimulatedDevices.WaitFor(() => SentStarting(tile, DisplayBlock, 13, 0, 1, 23, 52, 158), 5000));
            }
            finally
            {
                // Leaves test mode even after a failed assertion.
                ProgramFixture.Run("TileConfig TEST Off");
            }

            // More layout frames than before test mode shows that leaving it resends the screen's
            // layout.
            Assert.True(SimulatedDevices.WaitFor(() => Payloads(tile, ScreenObject).Count(sent => sent[0] == 0 && sent[1] == 0) > layouts));
        }
    }
}
