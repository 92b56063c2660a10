/*
 * Distinguishes two edit-assign modes, Insert and Param.
 */
namespace PRIRORA.DawControlAssigner.HuiPluginEditor
{
  public enum EditAssignMode
  {
    Insert,
    Param
  }
}
