using System.Windows.Controls;

namespace BrabeLio.Components
{
    /// <summary>
    /// The installer's button; it keeps the default button look.
    /// </summary>
    public class MjButton : Button
    {
    }
}
