/*
 * Callback shapes for commands, with or without parsed user arguments.
 */
namespace PRIRORA.CmdInterp
{
    public delegate void CmdArgsDelegate(UserArgumentValues args);
    public delegate void CmdDelegate();
}
