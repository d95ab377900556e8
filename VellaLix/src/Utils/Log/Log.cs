/*
 * Forwards Info and Warn messages to one log4net logger named VellaLix.
 */
namespace VellaLix.Utils.Log
{
    /// <summary>The core library's shared log4net logger.</summary>
    public static class Log
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("VellaLix");

        public static void Info(string message) => log.Info(message);

        public static void Warn(string message) => log.Warn(message);
    }
}
