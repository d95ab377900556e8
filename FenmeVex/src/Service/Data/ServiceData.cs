namespace FenmeVex.Service.Data
{
    /// <summary>The enterprise's settings from the server.</summary>
    public class EnterpriseConfig
    {
        public bool enableApplySpeak { get; set; }
    }

    /// <summary>This customer's settings from the server; "false" turns an entry off.</summary>
    public class EopCustomizedConfig
    {
        public string showService188 { get; set; }
        public string enableShareMeetingLink { get; set; }
        /// <summary>The invitation types to hide, e.g. "wx".</summary>
        public string hideInviteTypeConfig { get; set; }
    }

    public class LocalSetting
    {
        /// <summary>An expired password must be dealt with after this login.</summary>
        public bool isNeedHandlePwdExpire { get; set; }
    }

    /// <summary>The SOCKS proxy and the display name of anonymous joins, kept in the local store.</summary>
    public class ProxyInfo
    {
        public string displayName { get; set; }
        public string proxyIp { get; set; }
        public int proxyPort { get; set; }
        public string proxyUserName { get; set; }
        /// <summary>Protected with PasswordProtection.</summary>
        public string proxyPassword { get; set; }
    }
}
