namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
  /// <summary>
  /// Page 0 is 1 to 4 and page 1 is 5 to 8.
  /// </summary>
  public enum InsertsPage
  {
    /// <summary>
    /// Enum value 0 is the page for inserts one to four.
    /// </summary>
    InsertsOneToFour,
    /// <summary>
    /// Enum value 1 is the page for inserts five to eight.
    /// </summary>
    InsertFive,
  }
}
