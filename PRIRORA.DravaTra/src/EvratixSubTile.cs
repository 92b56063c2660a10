/*
 * Abstract base for one section of a tile, holding the owning tile and one base offset each for
 * switches, LEDs, encoders and faders. Subclasses state their counts and build their controls and
 * test functions. They reach tile hardware through the Get...Chain helpers, which add the matching
 * offset to a local index and ask the owning tile for that position. GetStripRegular maps a
 * nucleus regular plus a strip index to a strip regular.
 */
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
        public abstract class EvratixSubTile
        {
                public abstract int NumSwitches { get; }
                public abstract int NumRgbLeds { get; }

                public abstract int NumEncoders { get; }
                public abstract int NumFaders { get; }

                /// <summary>
                /// Both receive the tile and a nucleus regular, so implementations can call
                /// GetStripRegular and the Get...Chain helpers.
                /// </summary>
                protected abstract void MakeControls(EvratixTile device, int nucleusXRegular);
                protected abstract void MakeTestFunctions(EvratixTile device, int nucleusXRegular);

                protected EvratixTile m_evratixTile { get; }

                /// <summary>
                /// Base positions of this section's items within the tile. For example, switch
                /// offset 16 and local index 2 give tile index 18, with no bounds check here.
                /// </summary>
                readonly int m_switchOffset;
                readonly int m_ledOffset;
                readonly int m_encoderOffset;
                readonly int m_faderOffset;

                public virtual void Resend() { }
                public virtual void PeformSubTileSpecificInit() {}

                public virtual bool RequiresSwitchStatesSentOnInit { get { return false; } }

                public delegate void AddEncodersFunc(int numEncoders);
                public delegate void AddFadersFunc(int numEncoders);
                public delegate void AddQuanoViasFunc(byte numDisplays, ushort width, ushort height);
                public delegate void AddRgbledsFunc(int numEncoders);
                public delegate void AddSwitchesFunc(int numSwitches);

                protected EvratixSubTile(EvratixTile device, int switchOffset, int ledOffset, int encoderOffset, int faderOffset)
                {
                        // A null tile fails here before any field is set, and every helper below
                        // dereferences m_evratixTile.
                        UtilsLib.PriroraAssert.Assert(device != null,
                                "Received null for EvratixTile when constructing Encoder subtile.");

                        m_evratixTile = device;

                        m_switchOffset = switchOffset;
                        m_ledOffset = ledOffset;
                        m_encoderOffset = encoderOffset;
                        m_faderOffset = faderOffset;
                }

                /// <summary>
                /// Hands the control to the owning tile rather than keeping it in this section.
                /// </summary>
                protected void StoreForTileFineAdjust(DeviceManagement.AssignerControls.ISupportsFineAdjust fineAdjustable)
                {
                        m_evratixTile.StoreForTileFineAdjust(fineAdjustable);
                }

                protected int GetStripRegular(int stripIndex, int nucleusXRegular)
                {
                        // Strip index must be 0 to 7, which matches the multiplier 8 below.
                        UtilsLib.PriroraAssert.Assert(stripIndex >= 0);
                        UtilsLib.PriroraAssert.Assert(stripIndex < 8);

                        // Each nucleus step above its minimum spans 8 strips. For example, a
                        // nucleus one above its minimum with strip 3 gives 11 above StripNucleus's
                        // minimum.
                        return (nucleusXRegular - AssignerRegularity.Nucleus.Min()) * 8 + stripIndex + AssignerRegularity.StripNucleus.Min();
                }

                protected DeviceManagement.IO.TileInput GetSwitchChain(int switchindex)
                {
                        var i = m_switchOffset + switchindex;

                        return m_evratixTile.SwitchAtIndex(i);
                }

                protected DeviceManagement.IO.Leds.RgbLed GetLedChain(int ledIndex)
                {
                        var i = m_ledOffset + ledIndex;

                        return m_evratixTile.LedAtIndex(i);
                }

                protected DeviceManagement.IO.TileInput GetEncoderTouchChain(int encoderIndex)
                {
                        var i = m_encoderOffset + encoderIndex;

                        return m_evratixTile.EncoderTouchAtIndex(i);
                }

                /// <summary>
                /// Touch and delta share m_encoderOffset, so a given local index reads the same
                /// tile position for both.
                /// </summary>
                protected DeviceManagement.IO.TileInput GetEncoderDeltaChain(int encoderIndex)
                {
                        var i = m_encoderOffset + encoderIndex;
                        return m_evratixTile.EncoderDeltaAtIndex(i);
                }

                /// <summary>
                /// Touch, controller and backstop all use m_faderOffset, so each local fader index
                /// maps to one tile position.
                /// </summary>
                protected DeviceManagement.IO.TileInput GetFaderTouchChain(int faderIndex)
                {
                        var i = m_faderOffset + faderIndex;
                        return m_evratixTile.GetFaderTouchAtIndex(i);
                }

                protected DeviceManagement.IO.Faders.FaderController GetFaderControllerChain(int faderIndex)
                {
                        var i = m_faderOffset + faderIndex;
                        return m_evratixTile.FaderControllerAtIndex(i);
                }

                protected DeviceManagement.IO.Faders.FaderBackstopSwitchController GetFaderBackstopChain(int faderIndex)
                {
                        var i = m_faderOffset + faderIndex;
                        return m_evratixTile.FaderBackstopAtIndex(i);
                }
        } // EvratixSubTile
}
