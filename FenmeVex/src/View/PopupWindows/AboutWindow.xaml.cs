using System.Windows;
using FenmeVex.View.Utils;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Shows the edition's name, the version and the copyright.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            NameTb.Text = AppUIManager.GetManager().BusinessName;
            VersionTb.Text = "Version " + AppUIManager.GetManager().GetDisplayVersion();
            CopyrightTb.Text = AppUIManager.GetManager().Copyright;
        }
    }
}
