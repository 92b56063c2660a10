using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.EvratixDisplay;
using PRIRORA.EvratixDisplay.DisplayControls;
using PRIRORA.NetworkTypes;
using PRIRORA.NucleusXViewModel;
using PRIRORA.PropertyNotification;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The tile's screens: the display classes a tile type carries, the functions their controls
    /// are assigned to (the strips' DAW functions normally, the strips' tile test functions in
    /// test mode), and their start when the tile initialises: the screens initialised, the
    /// registered images sent into the tile's image memory and every display's values sent again.
    /// </summary>
    public abstract partial class EvratixTile
    {
        /// <summary>
        /// The images the screens draw by name (QuanoVia.DrawNumber's digits), each loaded from
        /// Images/Digit{name}.bmp beside the program.
        /// </summary>
        private static readonly string[] s_imageKeys = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "-" };

        private static readonly FunctionId s_ledOnFunctionId = new FunctionId("LedOn", AssignerRegularity.SystemWide | AssignerRegularity.Private | AssignerRegularity.Global, 0, 0);
        private static readonly FunctionId s_ledOffFunctionId = new FunctionId("LedOff", AssignerRegularity.SystemWide | AssignerRegularity.Private | AssignerRegularity.Global, 0, 0);

        private static int s_pluginTileDisplayMade;

        private readonly List<(ControlId Control, FunctionId Normal, FunctionId Test)> m_displayAssignments = new List<(ControlId, FunctionId, FunctionId)>();
        private readonly List<Action> m_displayResends = new List<Action>();
        private bool m_imagesRegistered;
        private NucleusXTile m_nucleusXTile;

        /// <summary>
        /// The path of the tile's view model (the NucleusXTile of a tile with NucleusX screens)
        /// for remote clients.
        /// </summary>
        private VmPath ViewModelPath => new VmPath("NucleusXTile" + TileRegular);

        /// <summary>
        /// A screen of 128 x 160 above each strip, showing the strip's test controls.
        /// </summary>
        protected void AddNucleusXStripDisplays(int numStrips, int firstStripRegular)
        {
            m_nucleusXTile = new NucleusXTile();
            m_nucleusXTile.LoadInScope(new ControlIdBuilder("NucleusXTile", AssignerRegularity.PerNucleusXTile, TileRegular));
            var firstScreen = m_quanoVias.Count;
            AddQuanoVias((byte)numStrips, 128, 160);
            for (var strip = 0; strip < numStrips; strip++)
            {
                var regular = firstStripRegular + strip;
                var display = new NucleusXStripDisplay(this, regular, QuanoViaAtIndex(firstScreen + strip));
                m_displayResends.Add(display.ResendLatestValues);
                AddTestDisplayAssignments("Evratix.DisplayTile.Strip.Display", AssignerRegularity.KnobBoard, regular, 0, regular,
                    ("Encoder", "Encoder"), ("Fader", "Fader"), ("FootSwitchA", "Select"), ("FootSwitchB", "Solo"));
            }
        }

        /// <summary>
        /// The UF1 small screen (128 x 160, the tile's screen group 0) for a strip: the strip's
        /// DAW track name, meter, automation mode, V-Pot ring, record and cut.
        /// </summary>
        protected void AddUf1SmallDisplay(int strip, int stripRegular)
        {
            const string prefix = "Evratix.Uf1.SmallDisplay";
            var screen = m_quanoVias.Count;
            AddQuanoVias(1, 128, 160);
            var display = new Uf1SmallDisplay(this, QuanoViaAtIndex(screen), AssignerRegularity.PerUf1Strip, stripRegular);
            m_displayResends.Add(display.ResendLatestValues);
            AddTestDisplayAssignments(prefix, AssignerRegularity.PerUf1Strip, stripRegular, 0, stripRegular,
                ("StripEncoder", "Encoder"), ("Fader", "Fader"), ("FootSwitchA", "Select"), ("FootSwitchB", "Solo"));
            var dawRegular = StripSubTile.DawStripRegular(TileRegular, strip);
            foreach (var (control, dawFunction) in new[] { ("TrackName", "ChName"), ("HuiMcuMeter", "Meter"), ("AutoMode", "AutoMode"), ("LowBarValue", "ChVPot"), ("Rec", "RecReady"), ("TopMute", "Cut") })
            {
                AddDisplayAssignment(new ControlId($"{prefix}.{control}", AssignerRegularity.PerUf1Strip, stripRegular, 0), StripSubTile.Daw(dawFunction, dawRegular), null);
            }
        }

        /// <summary>
        /// The UF1 large screen (480 x 272, the tile's screen group 1) over four strips from a
        /// multiple of four: the strips' DAW track names, automation modes and V-Pot rings, and the
        /// DAW port's timecode and large display zones.
        /// </summary>
        protected void AddUf1LargeDisplay(int firstStrip, int firstStripRegular)
        {
            const string prefix = "Evratix.Uf1.LargeDisplay";
            var moduleRegular = firstStripRegular / 4;
            var screen = m_quanoVias.Count;
            AddQuanoVias(1, 480, 272);
            var display = new Uf1LargeDisplay(this, QuanoViaAtIndex(screen), AssignerRegularity.PerUf1Tile, moduleRegular);
            m_displayResends.Add(display.ResendLatestValues);
            AddTestDisplayAssignments(prefix, AssignerRegularity.PerUf1Tile, moduleRegular, 0, firstStripRegular,
                ("Channel.Encoder", "Encoder"), ("JogWheel.Encoder", "Fader"));
            for (var strip = 0; strip < 4; strip++)
            {
                AddDisplayAssignment(new ControlId($"{prefix}.Test.ScreenEncoder{strip + 1}", AssignerRegularity.PerUf1Tile, moduleRegular, 0), null, StripSubTile.Test("Encoder", firstStripRegular + strip));
                var dawRegular = StripSubTile.DawStripRegular(TileRegular, firstStrip + strip);
                foreach (var (control, dawFunction) in new[] { ("TrackName", "ChName"), ("AutoMode", "AutoMode"), ("LowBarValue", "ChVPot") })
                {
                    AddDisplayAssignment(new ControlId($"{prefix}.Strip.{control}", AssignerRegularity.NucleusX, firstStripRegular + strip, 0), StripSubTile.Daw(dawFunction, dawRegular), null);
                }
            }

            AddDisplayAssignment(new ControlId($"{prefix}.Timecode", AssignerRegularity.PerUf1Tile, moduleRegular, 0), DawPortFunction("Timecode"), null);
            for (var zone = 1; zone <= Uf1LargeDisplay.MaxStringArrayDataCount; zone++)
            {
                AddDisplayAssignment(new ControlId($"{prefix}.StringArray{zone}", AssignerRegularity.PerUf1Tile, moduleRegular, 0), DawPortFunction("CsLabel" + zone), null);
            }
        }

        /// <summary>
        /// The plugin tile's screen of 160 x 80. Its controls' ids are fixed (regular 1), so only
        /// the first tile that carries it gets it.
        /// </summary>
        protected void AddPluginTileDisplay(int firstStripRegular)
        {
            if (Interlocked.Exchange(ref s_pluginTileDisplayMade, 1) != 0)
            {
                return;
            }

            var screen = m_quanoVias.Count;
            AddQuanoVias(1, 160, 80);
            var display = new PluginTileDisplay(this, QuanoViaAtIndex(screen), AssignerRegularity.LowLatency, 1);
            m_displayResends.Add(display.ResendLatestValues);
            AddTestDisplayAssignments("Evratix.Pic.Screen", AssignerRegularity.LowLatency, 1, 0, firstStripRegular,
                ("DisplayBackSwitch", "Select"), ("DisplayConfirmSwitch", "Solo"));
        }

        /// <summary>
        /// In test mode a display's test controls show its strip's test functions; its test mode
        /// flag is on (off otherwise) and its border shows the strip's Cut test LED.
        /// </summary>
        private void AddTestDisplayAssignments(string prefix, AssignerRegularity regularity, int regular, int index, int stripRegular, params (string Control, string TestFunction)[] testControls)
        {
            AddDisplayAssignment(new ControlId(prefix + ".Test.TestModeActive", regularity, regular, index), s_ledOffFunctionId, s_ledOnFunctionId);
            AddDisplayAssignment(new ControlId(prefix + ".Test.Border", regularity, regular, index), null, StripSubTile.Test("Cut", stripRegular));
            foreach (var (control, testFunction) in testControls)
            {
                AddDisplayAssignment(new ControlId($"{prefix}.Test.{control}", regularity, regular, index), null, StripSubTile.Test(testFunction, stripRegular));
            }
        }

        private void AddDisplayAssignment(ControlId control, FunctionId normal, FunctionId test)
        {
            m_displayAssignments.Add((control, normal, test));
        }

        private FunctionId DawPortFunction(string name) => new FunctionId(name, AssignerRegularity.DawPort_Outs, TileRegular, 0);

        /// <summary>
        /// Assigns the display controls to their test functions in test mode, else to their normal
        /// functions (or to none where they have none).
        /// </summary>
        protected void AssignDisplayControls(bool testMode)
        {
            foreach (var (control, normal, test) in m_displayAssignments)
            {
                var functionId = testMode ? test : normal;
                if (functionId == null)
                {
                    Assigner.TheAssigner.AssignById(control, Assigner.TheAssigner.NoFunction);
                }
                else
                {
                    Assigner.TheAssigner.AssignById(control, functionId);
                }
            }
        }

        /// <summary>
        /// The screens' start on a tile that has them: initialised, the images registered and sent,
        /// and every display's values sent again.
        /// </summary>
        private void InitDisplays()
        {
            if (m_nucleusXTile != null)
            {
                RegisterViewModel(m_nucleusXTile, ViewModelPath, true);
            }

            if (m_quanoVias.Count == 0)
            {
                return;
            }

            if (!m_imagesRegistered)
            {
                foreach (var key in s_imageKeys)
                {
                    m_imageManager.RegisterCyrefenImage(CyrefenImage.GetCyrefenImage(Path.Combine(AppContext.BaseDirectory, "Images", $"Digit{(key == "-" ? "Minus" : key)}.bmp")), key);
                }
                m_imagesRegistered = true;
            }
            InitQuanoVias();
            m_imageManager.TransmitRegisteredImages();
            m_displayResends.ForEach(resend => resend());
        }

        /// <summary>
        /// The tile's view model is no longer served once the tile has gone.
        /// </summary>
        protected override void OnDisconnected()
        {
            if (m_nucleusXTile != null)
            {
                RegisterViewModel(m_nucleusXTile, ViewModelPath, false);
            }
        }

        /// <summary>
        /// Registers (or unregisters) a view model's properties and actions with the
        /// NotificationManager under its path, and its children's under the path and their names.
        /// </summary>
        private static void RegisterViewModel(CyrefenViewModel.CyrefenViewModel viewModel, VmPath path, bool register)
        {
            foreach (var (name, child) in viewModel.ChildViewModels)
            {
                RegisterViewModel(child, path.Extend(name), register);
            }
            foreach (var (name, property) in viewModel.Properties)
            {
                if (register)
                {
                    NotificationManager.Instance.RegisterProperty(property, path.Extend(name));
                }
                else
                {
                    NotificationManager.Instance.UnregisterProperty(path.Extend(name).GetHash());
                }
            }
            foreach (var (name, action) in viewModel.Actions)
            {
                if (register)
                {
                    NotificationManager.Instance.RegisterMethod(action, path.Extend(name));
                }
                else
                {
                    NotificationManager.Instance.UnregisterMethod(path.Extend(name).GetHash());
                }
            }
        }
    }
}
