/*
 * Declares the window states, numbered upward from Loading at one.
 */
using System.Windows;
using System.Windows.Controls;

namespace AccSer
{
    public enum CurrentWindowState
    {
        Loading = 1,
        Error,
        Update,
        Serial,
        Database,
        ExpireDate,
    }
}
