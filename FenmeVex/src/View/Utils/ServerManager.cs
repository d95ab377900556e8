using System;
using System.Collections.Generic;
using FenmeVex.Model;
using VellaLix.Service.Types;
using VellaLix.Utils;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// The servers and server-side functions of this edition.
    /// </summary>
    public class ServerManager
    {
        private static readonly Lazy<ServerManager> Lazy = new Lazy<ServerManager>(() => new ServerManager());

        public static ServerManager GetManager()
        {
            return Lazy.Value;
        }

        private ServerManager()
        {
        }

        public static bool IsCustomVersion { get; set; }

        public string CustomVersion { get; set; }

        public bool IsUseWsProxy { get; set; }

        /// <summary>The servers this edition offers, from UpdateAppFunConfig.</summary>
        public List<CustomServer> CustomServers { get; private set; } = new List<CustomServer>();

        public bool IsServerSetVisible { get; private set; } = true;

        public bool IsProxySetVisible { get; private set; } = true;

        /// <summary>The query of a scheduled meeting's share link: whether it shows the link and the phone numbers to join by.</summary>
        public string GetScheduleShareParam(bool showLink, bool showPhoneJoin)
        {
            return "showLink=" + showLink.ToString().ToLower() + "&showPhoneJoin=" + showPhoneJoin.ToString().ToLower();
        }

        /// <summary>The query of a shared recording's link: whether it is public.</summary>
        public string GetMyFolderPublicShareParam(bool isPublic)
        {
            return "public=" + isPublic.ToString().ToLower();
        }

        /// <param name="customServers">The edition's servers as a JSON array of CustomServer.</param>
        public void UpdateAppFunConfig(bool isCustomVersion, string customServers, bool isUseWsProxy, bool isServerSetVisible, bool isProxySetVisible)
        {
            IsCustomVersion = isCustomVersion;
            CustomServers = JsonUtil.toObject<List<CustomServer>>(customServers) ?? new List<CustomServer>();
            IsUseWsProxy = isUseWsProxy;
            IsServerSetVisible = isServerSetVisible;
            IsProxySetVisible = isProxySetVisible;
        }

        /// <summary>The edition's own public server.</summary>
        public DBAddressInfo GetBusinessHost()
        {
            string address = CustomAppUri.GetInstance().GetServerAddress();
            return new DBAddressInfo { mServerAddress = address, mDisplayAddress = address, isInDefaultPartition = true };
        }
    }
}
