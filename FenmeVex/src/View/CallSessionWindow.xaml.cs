using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// The window of a meeting in progress.
    /// </summary>
    public partial class CallSessionWindow : Window
    {
        public CallSessionWindow()
        {
            InitializeComponent();
        }
    }
}
