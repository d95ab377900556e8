using System.Windows.Controls.Primitives;

namespace UICommons.CustomControl
{
    /// <summary>
    /// The toggle button of the program's menus.
    /// </summary>
    public class CommonToggle : ToggleButton
    {
    }
}
