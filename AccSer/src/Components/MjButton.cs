/*
 * A Button subclass that adds no members, so it behaves as a plain Button.
 */
using System.Windows.Controls;

namespace AccSer.Components
{
    public class MjButton : Button
    {
    }
}
