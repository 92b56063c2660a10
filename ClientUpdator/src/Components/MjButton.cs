using System.Windows.Controls;

namespace ClientUpdator.Components
{
    /// <summary>
    /// The buttons of the error page; a plain Button that the window's resources may style.
    /// </summary>
    public class MjButton : Button
    {
    }
}
