/*
 * Builds five plugin slot switch functions, lettered A to E, on one DAW port. Pressing a switch
 * asks the slot access controller to move to that slot. Each switch's LED is lit while its slot is
 * the active insert slot or while the switch is held down. The active slot arrives through the
 * scribble processor's CurrentActiveInsertSlotChanged event, which drives SetSlotFunctionLedState
 * for every slot. When enabled, the current plugin name from the plugin name scribble function is
 * added as an extra legend on the active slot's switch.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Strings;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
  public class PluginSlotAccessFunctions
  {
    public PluginSlotAccessFunctions(
      int dawPort,
      PluginEditorFunctions pluginEditorFunctions,
      LedColourType slotAccessLedColour,
      bool addPluginNameToSelectedSlotLegends = false)
    {
      m_addPluginNameToSelectedSlotLegends = addPluginNameToSelectedSlotLegends;
      m_slotAccessController = pluginEditorFunctions.SlotAccess;
      for (var slotIndex = 1; slotIndex <= NumPluginSlots; ++slotIndex)
      {
        // A C# for loop shares one variable across iterations, so each lambda needs its own copy;
        // capturing slotIndex directly would make every switch report 6, the value left after the
        // loop ends.
        var actionIndex = slotIndex;

        Action<EventSwitchAssignerFunction, SwitchValueEventArgs> slotAccessSwitchAction
          = (_, args) =>
          {
            FunctionAction(actionIndex, args);
          };

        // Slot 3, for example, is named "PluginSlotAccess3".
        var switchFunctionName = $"{FunctionNamePrefix}{slotIndex}";

        var switchFunction = new EventSwitchAssignerFunction(switchFunctionName,
          AssignerRegularity.DawPort_Outs,
          dawPort,
          0,
          s_pluginSlotAccessFunctionLegends[slotIndex],
          slotAccessSwitchAction,
          LedStatus.Off,
          slotAccessLedColour);

        // Keyed by the 1-based slot number, the same keys as the static legend table, so both can
        // be looked up with one index.
        m_slotAccessFunctions.Add(slotIndex,
          new FunctionDataAndAction
          {
            SlotIndex = slotIndex,
            SwitchFunction = switchFunction,
            SwitchAction = slotAccessSwitchAction,
          });
      }

      // The plugin name reaches this class only through this control, which is assigned to the
      // plugin name function and passes changes to SelectedPluginNameDisplayIfValidChanged.
      if (m_addPluginNameToSelectedSlotLegends)
      {
        var pluginNameFunction = pluginEditorFunctions.ScribbleFunctions.PluginNameStringFunctionId;
        var displayIfValidAssignerControl = new DisplayIfValidEventAssignerControl(
          $"{pluginNameFunction.Name}.SlotAccessSwitchFunctionCtrl",
          pluginNameFunction.Regularity,
          pluginNameFunction.Regular,
          pluginNameFunction.Index);
        displayIfValidAssignerControl.DisplayIfValidChanged += SelectedPluginNameDisplayIfValidChanged;
        Assigner.TheAssigner.AssignById(displayIfValidAssignerControl, pluginNameFunction);
      }

      var scribbleProcessor = pluginEditorFunctions.ScribbleProcessor;
      scribbleProcessor.CurrentActiveInsertSlotChanged += OnActiveInsertSlotChanged;
    }

    /// <summary>
    /// A new array is built on each read, in the dictionary's enumeration order.
    /// </summary>
    public IReadOnlyList<AssignerFunction> SlotAccessFunctions
    {
      get
      {
        return m_slotAccessFunctions.Values
          .Select(curFunctionAndAction => curFunctionAndAction.SwitchFunction)
          .ToArray();
      }
    }

    /// <summary>
    /// Text arguments store the new name and refresh the legends of active slots. Any other
    /// argument clears the stored name, and the assert expects that argument to be null.
    /// </summary>
    private void SelectedPluginNameDisplayIfValidChanged(object? sender, ValueEventArgs e)
    {
      if (e is TextValueEventArgs textValueEventArgs)
      {
        m_pluginName = textValueEventArgs.TxtValue;
        if (m_addPluginNameToSelectedSlotLegends)
        {
          foreach (var curSlotData in m_slotAccessFunctions.Values)
          {
            if (curSlotData.SlotIsActive)
            {
              UpdateLegends(curSlotData.SlotIndex);
            }
          }
        }
      }
      else
      {
        m_pluginName = null;
        PriroraAssert.Assert(e == null,
          $"SlotAccessSwitchFunctions received unexpected plugin name {e}");
      }
    }

    /// <summary>
    /// The base legends come from the static table. When the slot is active and a name is known,
    /// one more entry is appended: the last base legend, a space, then the name. For slot B and the
    /// name "EQ 3", the result is "B", "Slot B", "Slot B EQ 3", with the name's spaces made
    /// non-breaking.
    /// </summary>
    private void UpdateLegends(int slotFunctionIndex)
    {
      if (m_slotAccessFunctions.TryGetValue(slotFunctionIndex, out var switchFunction))
      {
        var legends = s_pluginSlotAccessFunctionLegends[slotFunctionIndex];

        if (m_addPluginNameToSelectedSlotLegends)
        {
          var curPluginName = m_pluginName;
          if (switchFunction.SlotIsActive && !string.IsNullOrEmpty(curPluginName))
          {
            // ReSharper disable once PossibleNullReferenceException - We know there must be at least 2 items
            var legendWithPluginName = legends[legends.Count - 1] +
              " " +
              StringUtils.ReplaceSpacesWithNonBreakingSpaces(curPluginName);
            legends = legends.Append(legendWithPluginName)
              .ToArray();
          }
        }

        var assignerFunction = (AssignerFunction)switchFunction.SwitchFunction;
        assignerFunction.ReplaceLegends(legends, true);
      }
    }

    /// <summary>
    /// Slot numbers without an entry are ignored.
    /// </summary>
    public void SetSlotFunctionLedState(int slotFunctionIndex, bool ledOn)
    {
      if (m_slotAccessFunctions.TryGetValue(slotFunctionIndex, out var switchFunction))
      {
        switchFunction.SetSlotActive(ledOn);

        if (m_addPluginNameToSelectedSlotLegends)
        {
          UpdateLegends(slotFunctionIndex);
        }
      }
    }

    /// <summary>
    /// Holds the per-slot state. The LED depends on two flags, so releasing the switch of the
    /// active slot leaves its LED on.
    /// </summary>
    private class FunctionDataAndAction
    {
      public EventSwitchAssignerFunction? SwitchFunction { get; set; }
      public bool SwitchIsPressed { get; private set; }
      public bool SlotIsActive { get; private set; }
      public int SlotIndex { get; set; }

      public Action<EventSwitchAssignerFunction, SwitchValueEventArgs>? SwitchAction { get; set; }

      public void SetSlotActive(bool active)
      {
        SlotIsActive = active;
        UpdateLedStatus();
      }


      public void SetSwitchIsPressed(bool isPressed)
      {
        SwitchIsPressed = isPressed;
        UpdateLedStatus();
      }

      private void UpdateLedStatus()
      {
        var ledShouldBeOn = SlotIsActive || SwitchIsPressed;
        SwitchFunction.SendToDisplays(ledShouldBeOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
      }
    }

    /// <summary>
    /// Only a ScribbleMessageProcessor sender is handled. Every slot is updated, so only the slot
    /// equal to CurrentActiveInsertSlot stays lit, and all are dark if none matches.
    /// </summary>
    private void OnActiveInsertSlotChanged(object? sender, EventArgs e)
    {
      if (sender is ScribbleMessageProcessor scribbleMessageProcessor)
      {
        var currentActiveInsertSlot = scribbleMessageProcessor.CurrentActiveInsertSlot;

        foreach (var curSlotNumber in m_slotAccessFunctions.Keys)
        {
          SetSlotFunctionLedState(curSlotNumber, curSlotNumber == currentActiveInsertSlot);
        }
      }
    }

    /// <summary>
    /// Only a press requests the new slot. Any other switch value counts as a release and just
    /// clears the pressed flag.
    /// </summary>
    private void FunctionAction(int slotIndex, SwitchValueEventArgs args)
    {
      var switchIsPressed = (args.SwitchValue == SwitchEventType.Pressed);
      if (switchIsPressed)
      {
        m_slotAccessController.RequestSetNewSlot(slotIndex);
      }

      // The indexer cannot miss here, because FunctionAction is only reached through lambdas built
      // for existing keys.
      m_slotAccessFunctions[slotIndex]
        .SetSwitchIsPressed(switchIsPressed);
    }

    private readonly PluginSlotAccessController m_slotAccessController;
    private readonly Dictionary<int, FunctionDataAndAction> m_slotAccessFunctions = new Dictionary<int, FunctionDataAndAction>();
    private readonly bool m_addPluginNameToSelectedSlotLegends;
    private string? m_pluginName;

    private const string FunctionNamePrefix = "PluginSlotAccess";
    private const char CharSlotA = 'A';

    private static readonly Dictionary<int, IReadOnlyList<string>> s_pluginSlotAccessFunctionLegends;

    /// <summary>
    /// Slot 1 maps to 'A' and slot 5 to 'E'. Each entry holds exactly two legends, "A" and "Slot A"
    /// with a non-breaking space, and UpdateLegends relies on this when it reads the last entry.
    /// </summary>
    static PluginSlotAccessFunctions()
    {
      s_pluginSlotAccessFunctionLegends = new Dictionary<int, IReadOnlyList<string>>(NumPluginSlots);
      for (var slotIndex = 1; slotIndex <= NumPluginSlots; slotIndex++)
      {
        var slotLetter = (char)(CharSlotA + slotIndex - 1);
        s_pluginSlotAccessFunctionLegends[slotIndex] = new[]
        {
          $"{slotLetter}",
          StringUtils.ReplaceSpacesWithNonBreakingSpaces($"Slot {slotLetter}")
        };
      }
    }

    private static int NumPluginSlots => 5;
  }
}
