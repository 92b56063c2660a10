namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
  /// <summary>
  /// The current mode the HUI DAW Control Plugin is showing.
  /// </summary>
  public enum LowerScribbleMode
  {
    /// <summary>
    /// Unknown is the default value until a mode has been set.
    /// </summary>
    Unknown,
    InsertSlotNames,
    Parameters,
    // Special messages are shared by both scribbles.
    SpecialMessage,
  }
}
