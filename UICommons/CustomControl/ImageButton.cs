using System.Windows.Controls;

namespace UICommons.CustomControl
{
    /// <summary>
    /// A button shown as an image.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
