using System.Windows;
using System.Windows.Controls;

namespace UICommons.CustomControl
{
    /// <summary>
    /// A cover over the window with a waiting text.
    /// </summary>
    public class LoadingUC : UserControl
    {
        private readonly TextBlock text = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        public LoadingUC()
        {
            Content = text;
        }

        public void Loading(string message)
        {
            text.Text = message;
        }
    }
}
