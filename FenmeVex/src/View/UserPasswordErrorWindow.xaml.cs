using System.Windows;

namespace FenmeVex.View
{
    /// <summary>
    /// Tells the user that the account or the password is wrong.
    /// </summary>
    public partial class UserPasswordErrorWindow : Window
    {
        public UserPasswordErrorWindow()
        {
            InitializeComponent();
        }
    }
}
