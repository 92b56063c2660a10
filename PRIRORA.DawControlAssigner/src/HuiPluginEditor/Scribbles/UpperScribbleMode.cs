namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
  /// <summary>
  /// The current mode the HUI DAW Control Plugin is showing.
  /// </summary>
  public enum UpperScribbleMode
  {
    /// <summary>
    /// Unknown is the default value until a mode has been set.
    /// </summary>
    Unknown,
    InsertInfo,
    /// <summary>
    /// Used while page and slot details are still coming in, before parameter info is shown.
    /// </summary>
    ReceivingPageAndSlotInfo,
    WaitingForParameterInfo,
    ParameterInfo,
    // Special messages are shared by both scribbles.
    SpecialMessage
  }
}
