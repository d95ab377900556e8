using System.Windows;

namespace FenmeVex.View.Modal
{
    public static class CustomMessageBox
    {
        /// <summary>Asks a question over owner; the answer is OK or Cancel.</summary>
        public static MessageBoxResult Show(string title, string message, Window owner)
        {
            return MessageBox.Show(owner, message, title, MessageBoxButton.OKCancel);
        }
    }
}
