/*
 * Relays a hardware switch to a DAW control message and drives an LED for it. A momentary press
 * goes to the DAW as Press, and a release goes as Release only after a press was seen. The LED is
 * lit either locally from the switch state, according to the three-way light-whilst-pressed
 * setting, or from LED values the DAW sends back, with Off as the default value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
  public class SwitchLedDawAssignerFunction : DawAssignerFunction
  {
    static readonly LedValueEventArgs s_defaultLedValue = LedValueEventArgs.Off;

    /// <summary>
    /// Set by a press and cleared by any release, so a release with no preceding press is not
    /// forwarded to the DAW.
    /// </summary>
    bool m_unreleasedPress;

    /// <summary>
    /// True lights the LED locally on each press, null lights it locally only when SendToDaw
    /// reports the press was not sent, and false never drives it locally.
    /// </summary>
    readonly bool? m_lightWhilstPressed;

    public SwitchLedDawAssignerFunction(
      FunctionId functionId,
      IReadOnlyList<string> legends,
      DawControlMessage dawControlMessage,
      bool sendsToDaw = true,
      bool receivesFromDaw = true,
      bool? lightWhilstPressed = null,
      OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
      IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null) :
      base(functionId, legends, DisplayAs.LedCircle, dawControlMessage, sendsToDaw, receivesFromDaw,
        outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
    {
      // Forbids combining local lighting on every press with receiving from the DAW.
      PriroraAssert.Assert(!(lightWhilstPressed == true && receivesFromDaw));

      m_lightWhilstPressed = lightWhilstPressed;

      if (m_lightWhilstPressed == true)
      {
        SetOutputValidity(OutputValidity.Led, true);
      }

      if (m_lightWhilstPressed == true || !m_lightWhilstPressed.HasValue)
      {
        // Starts the LED off for the true and null settings; false leaves the LED untouched here.
        UpdateLedForSwitchPress(false);
      }
    }

    protected override ValueEventArgs GetDefaultValue() => s_defaultLedValue;

    /// <summary>
    /// Called when a switch event occurs on a port that has been assigned to this DAW Assigner Function.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
      if (e is SwitchValueEventArgs switchValue)
      {
        s_trace.TraceEvent(TraceEventType.Verbose, "{0} received switch input {1}", Id, switchValue.SwitchValue);

        // Stays null when nothing is sent, as for a release without a prior press, and then the
        // null setting skips the LED update.
        bool? sentToDaw = null;

        switch (switchValue.SwitchValue)
        {
          case SwitchEventType.MomentaryPress:
            SendToDaw(SwitchDawControlValue.Press, out sentToDaw);
            m_unreleasedPress = true;
            break;
          case SwitchEventType.MomentaryRelease:
            if (m_unreleasedPress)
            {
              SendToDaw(SwitchDawControlValue.Release, out sentToDaw);
            }

            m_unreleasedPress = false;
            break;
        }

        // E.g. with the setting null, a press whose SendToDaw reports false lights the LED, and
        // the matching release turns it off if that send also reports false.
        if (m_lightWhilstPressed == true || !m_lightWhilstPressed.HasValue && sentToDaw == false)
        {
          UpdateLedForSwitchPress(switchValue.SwitchValue == SwitchEventType.MomentaryPress);
        }
      }
      else
      {
        s_trace.TraceEvent(TraceEventType.Error, $"{nameof(SwitchLedDawAssignerFunction)}.{nameof(Input)} Unexpected input type {e.GetType()}");
      }
    }

    /// <summary>
    /// Only valid if this is not set never to light whilst pressed
    /// </summary>
    void UpdateLedForSwitchPress(bool pressed)
    {
      PriroraAssert.Assert(m_lightWhilstPressed != false, $"{nameof(SwitchLedDawAssignerFunction)}: {nameof(UpdateLedForSwitchPress)}() isn't valid for switches set not to light whilst pressed.");

      SendToDisplays(pressed ? LedValueEventArgs.On : LedValueEventArgs.Off);
    }

    protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
    {
      if (valueToProcess is LedDawControlValue ledDawControlValue)
      {
        // Every LED state other than Off lights the LED.
        SendToDisplays(ledDawControlValue.Value == LedDawControlValue.LedState.Off
          ? LedValueEventArgs.Off
          : LedValueEventArgs.On);

        s_trace.TraceEvent(TraceEventType.Verbose, 0, $"{nameof(SwitchLedDawAssignerFunction)} {{0}} received DAW input {{1}} for message {{2}}", Id, valueToProcess, dawControlMessage);
      }
      else
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(SwitchLedDawAssignerFunction)}.{nameof(ProcessDawInput)} received input of unsupported type {{0}}.", valueToProcess.GetType());
      }
    }
  }
}
