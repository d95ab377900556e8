using System;

namespace FenmeVex.Service
{
    /// <summary>
    /// Newer versions of the program.
    /// </summary>
    public class UpgradeService
    {
        private static readonly Lazy<UpgradeService> Lazy = new Lazy<UpgradeService>(() => new UpgradeService());

        public static UpgradeService GetService()
        {
            return Lazy.Value;
        }

        private UpgradeService()
        {
        }

        /// <summary>Where a newer version can be had; empty while none is known.</summary>
        public string LatestVersionUrl { get; set; } = string.Empty;
    }
}
