using System.Windows;
using FenmeVex.Service;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Shows and edits the address of the meeting server; Save stores it and makes it the one in use.
    /// </summary>
    public partial class ServerSetWindow : Window
    {
        public ServerSetWindow()
        {
            InitializeComponent();
            AddressTb.Text = DatabaseService.GetService().AddressInfo.mServerAddress;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            string address = AddressTb.Text.Trim();
            if (address.Length == 0)
            {
                return;
            }
            var addressInfo = DatabaseService.GetService().AddressInfo;
            addressInfo.mServerAddress = address;
            addressInfo.mDisplayAddress = address;
            DatabaseService.GetService().UpdateServerAddress(addressInfo);
            DatabaseService.GetService().SetServerAddressInfo(addressInfo);
            DialogResult = true;
        }
    }
}
