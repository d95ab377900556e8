using System;
using FenmeVex.Service.Data;
using VellaLix.Service;
using VellaLix.Utils;

namespace FenmeVex.Service
{
    /// <summary>
    /// The network settings of the program.
    /// </summary>
    public class NetworkService
    {
        private static readonly Lazy<NetworkService> Lazy = new Lazy<NetworkService>(() => new NetworkService());

        public static NetworkService GetService()
        {
            return Lazy.Value;
        }

        private NetworkService()
        {
        }

        private ProxyInfo proxyInfo;

        /// <summary>The saved proxy info, or a new one.</summary>
        public ProxyInfo ProxyInfo
        {
            get
            {
                return proxyInfo ?? (proxyInfo = JsonUtil.toObject<ProxyInfo>(GalvelioServiceFactory.getDatabaseMgr().dbGetProxyInfo()) ?? new ProxyInfo());
            }
        }
    }
}
