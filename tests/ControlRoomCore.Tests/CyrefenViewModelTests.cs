/*
 * Tests Cyrefen view models that link remote properties to assigner controls. Values a function
 * sends to displays land in the view model's properties. Remote edits arrive as serialized
 * properties through DeserializeThis and become inputs to the assigned function. Each test builds
 * its controls in a ControlIdBuilder scope, assigns recording functions with AssignById, and then
 * sends values both ways.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.CyrefenProperties;
using PRIRORA.CyrefenViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NucleusXViewModel;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class CyrefenViewModelTests
    {
        /// <summary>
        /// Builds a text-display function and a list of every input it receives, so a test can
        /// check what a control sent.
        /// </summary>
        private static (EventAssignerFunction Function, List<ValueEventArgs> Inputs) MakeFunction(string name)
        {
            var function = new EventAssignerFunction(name, AssignerRegularity.Special, 0, 1, DisplayAs.Text);
            var inputs = new List<ValueEventArgs>();
            function.InputReceived += (_, e) => inputs.Add(e);
            return (function, inputs);
        }

        [Fact]
        public void NucleusXTileShowsItsFunctionsAndSendsItsSwitch()
        {
            _ = ProgramFixture.Instance;
            var tile = new NucleusXTile();
            tile.LoadInScope(new ControlIdBuilder("Test.NucleusXTile", AssignerRegularity.PerNucleusXTile, 1));
            var (name, _) = MakeFunction("Test.NucleusXTile.NameFunction");
            var (identify, identifyInputs) = MakeFunction("Test.NucleusXTile.IdentifyFunction");
            Assigner.TheAssigner.AssignById(tile.TileName.ControlId, name);
            Assigner.TheAssigner.AssignById(tile.IdentifyTile.ControlId, identify);

            name.SendToDisplays(new TextValueEventArgs("Mix A"));
            identify.SendToDisplays(LedValueEventArgs.Flash);
            // Runs the identify child's SendPress action the way a remote caller would; it must
            // reach the identify function as exactly one Press.
            tile.ChildViewModels[nameof(NucleusXTile.IdentifyTile)].Actions["SendPress"]();

            // The child view models are expected in exactly this order, not merely as a set.
            Assert.Equal(new[] { "TileName", "ProductName", "IdentifyTile", "IsSelected" }, tile.ChildViewModels.Keys);
            Assert.Equal("Mix A", tile.TileName.LabelDisplayText.GetValue());
            Assert.Equal(LedStatus.Flash, tile.IdentifyTile.LedStatus.GetValue());
            Assert.Equal(SwitchEventType.Press, Assert.IsType<SwitchValueEventArgs>(Assert.Single(identifyInputs)).SwitchValue);
            // Serializing the label property with protobuf and reading it back as a
            // CyrefenProperty gives the same text a remote side would get.
            var sent = ProtoBuf.Serializer.Deserialize<CyrefenProperty<string>>(new MemoryStream(tile.TileName.LabelDisplayText.SerializeThis()));
            Assert.Equal("Mix A", sent.GetValue());
        }

        [Fact]
        public void RemoteEditsOfPropertiesReachTheFunction()
        {
            _ = ProgramFixture.Instance;
            var scope = new ControlIdBuilder("Test.RemoteEdits", AssignerRegularity.Special, 0, 2);
            var toggle = new CyrefenBoolAssignerControlViewModel();
            var label = new CyrefenEditableLabelDisplayViewModel(4);
            toggle.BuildAssignerControl(scope, "Toggle");
            label.BuildAssignerControl(scope, "Label");
            var (toggleFunction, toggleInputs) = MakeFunction("Test.RemoteEdits.ToggleFunction");
            var (labelFunction, labelInputs) = MakeFunction("Test.RemoteEdits.LabelFunction");
            Assigner.TheAssigner.AssignById(toggle.ControlId, toggleFunction);
            Assigner.TheAssigner.AssignById(label.ControlId, labelFunction);

            // Feeding serialized properties to DeserializeThis stands for edits made on the remote
            // side.
            toggle.Properties["BoolValue"].DeserializeThis(new MemoryStream(new CyrefenProperty<bool>(true).SerializeThis()));
            // An edit of only whitespace is expected to reach the function as a name reset with
            // empty text.
            label.Properties["LabelDisplayText"].DeserializeThis(new MemoryStream(new CyrefenProperty<string>("  ").SerializeThis()));
            toggleFunction.SendToDisplays(BoolValueEventArgs.True);
            // The label was built with 4, and the assert expects Vocals to show as Voca, cut to
            // four characters.
            labelFunction.SendToDisplays(new TextValueEventArgs("Vocals"));

            Assert.True(Assert.IsType<BoolValueEventArgs>(Assert.Single(toggleInputs)).BoolValue);
            var name = Assert.IsType<LongNameSetValueEventArgs>(Assert.Single(labelInputs));
            Assert.Equal(NameEditStatus.NameHasBeenReset, name.NameEditStatus);
            Assert.Equal(string.Empty, name.TxtValue);
            Assert.True(toggle.BoolValue.GetValue());
            Assert.Equal("Voca", label.LabelDisplayText.GetValue());
        }

        [Fact]
        public void KeyCommandEditsBecomeHidKeysAndHidKeysComeBackAsScanCodes()
        {
            _ = ProgramFixture.Instance;
            var keys = new CyrefenKeyCommandAssignerControlViewModel();
            keys.BuildAssignerControl(new ControlIdBuilder("Test.KeyCommands", AssignerRegularity.Special, 0, 3), "Keys");
            var (function, inputs) = MakeFunction("Test.KeyCommands.Function");
            Assigner.TheAssigner.AssignById(keys.ControlId, function);
            var edit = new CyrefenKeyCommandArray();
            // Ctrl+A by its PC scan code, and a scan code with no HID key, which is dropped.
            edit.SetValue(new[] { new KeyCommand(2, -1, 0x1E, 5), new KeyCommand(0, -1, 0x7F, 0) });

            // The edit arrives in the remote form: modifier number, Mac code, PC code and delay.
            // It reaches the function as HID, where 2 becomes LeftControl, 0x1E becomes A and the
            // 5 ms delay is kept.
            keys.Properties["KeyCommandArray"].DeserializeThis(new MemoryStream(edit.SerializeThis()));
            // In the other direction, LeftShift+Enter from the function is expected back as
            // modifier 1 with Mac code 0x24 and PC code 0x1C.
            function.SendToDisplays(new KeyCommandValueEventArgs(new[] { new HidKeyCommand(HidKeyboardModifierKeys.LeftShift, HidKeyboardKeyCode.Enter) }));

            var sent = Assert.Single(Assert.IsType<KeyCommandValueEventArgs>(Assert.Single(inputs)).HidKeyCommandArrayValue);
            Assert.Equal((HidKeyboardModifierKeys.LeftControl, HidKeyboardKeyCode.A, 5), (sent.Modifiers, sent.HidKeyCode, sent.MsDelayBefore));
            var shown = Assert.Single(((CyrefenKeyCommandArray)keys.Properties["KeyCommandArray"]).GetValue());
            Assert.Equal((1, 0x24, 0x1C), (shown.Modifiers, shown.MacScanCode, shown.PcScanCode));
        }
    }
}
