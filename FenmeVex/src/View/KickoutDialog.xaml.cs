using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// Tells the user that the account was signed out because it signed in elsewhere.
    /// </summary>
    public partial class KickoutDialog : Window
    {
        public KickoutDialog()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
