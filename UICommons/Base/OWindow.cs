using System.Windows;

namespace UICommons.Base
{
    /// <summary>
    /// Base class of the program's own windows.
    /// </summary>
    public class OWindow : Window
    {
    }
}
