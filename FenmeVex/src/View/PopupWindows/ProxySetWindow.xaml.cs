using System.Windows;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using VellaLix.Service;
using VellaLix.Utils;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Shows and edits the SOCKS proxy; Save stores it and hands it to the core.
    /// </summary>
    public partial class ProxySetWindow : Window
    {
        public ProxySetWindow()
        {
            InitializeComponent();
            ProxyInfo proxy = NetworkService.GetService().ProxyInfo;
            HostTb.Text = proxy.proxyIp;
            PortTb.Text = proxy.proxyPort > 0 ? proxy.proxyPort.ToString() : string.Empty;
            UserTb.Text = proxy.proxyUserName;
            PasswordPb.Password = PasswordProtection.unprotect(proxy.proxyPassword);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            int.TryParse(PortTb.Text.Trim(), out int port);
            ProxyInfo proxy = NetworkService.GetService().ProxyInfo;
            proxy.proxyIp = HostTb.Text.Trim();
            proxy.proxyPort = port;
            proxy.proxyUserName = UserTb.Text.Trim();
            proxy.proxyPassword = PasswordProtection.protect(PasswordPb.Password);
            GalvelioServiceFactory.getGalvelioService()?.dbUpdateProxyInfo(JsonUtil.toJson(proxy));
            GalvelioServiceFactory.getRestAPI()?.setSOCKSProxyParam(proxy.proxyIp, port, proxy.proxyUserName, PasswordPb.Password);
            DialogResult = true;
        }
    }
}
