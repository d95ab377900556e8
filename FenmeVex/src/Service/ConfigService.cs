using System;
using FenmeVex.Service.Data;

namespace FenmeVex.Service
{
    /// <summary>
    /// Settings from the server (null until they arrive) and the program's local settings.
    /// </summary>
    public class ConfigService
    {
        private static readonly Lazy<ConfigService> Lazy = new Lazy<ConfigService>(() => new ConfigService());

        public static ConfigService GetService()
        {
            return Lazy.Value;
        }

        private ConfigService()
        {
        }

        public EnterpriseConfig EnterpriseConfig { get; set; }

        public EopCustomizedConfig EopCustomizedConfig { get; set; }

        public LocalSetting LocalSetting { get; } = new LocalSetting();
    }
}
