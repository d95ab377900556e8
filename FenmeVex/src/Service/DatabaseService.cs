using System;
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;

namespace FenmeVex.Service
{
    /// <summary>
    /// The program's settings kept in the core's local store: the server address and the QR-login
    /// config.
    /// </summary>
    public class DatabaseService
    {
        private static readonly ILog log = LogManager.GetLogger("DatabaseService");
        private static readonly Lazy<DatabaseService> Lazy = new Lazy<DatabaseService>(() => new DatabaseService(GalvelioServiceFactory.getDatabaseMgr()));

        public static DatabaseService GetService()
        {
            return Lazy.Value;
        }

        private readonly IDatabaseMgr db;
        private DBAddressInfo addressInfo;

        internal DatabaseService(IDatabaseMgr db)
        {
            this.db = db;
        }

        /// <summary>The server address in use: the saved one, else the edition's own server.</summary>
        public DBAddressInfo AddressInfo
        {
            get { return addressInfo ?? (addressInfo = db.dbGetServerAddress()); }
        }

        /// <summary>Makes info the address the core sends its requests to.</summary>
        public void SetServerAddressInfo(DBAddressInfo info)
        {
            log.Info("SetServerAddressInfo " + info?.mServerAddress);
            addressInfo = info;
            GalvelioServiceFactory.getRestAPI()?.setServerAddress(info);
        }

        /// <summary>Saves info as the server address.</summary>
        public void UpdateServerAddress(DBAddressInfo info)
        {
            db.dbUpdateServerAddress(info);
        }

        public void UpdateQRCodeConfig(DBQRloginConfig config)
        {
            db.dbUpdateQRloginConfig(config);
        }

        /// <summary>Gives the core this build's edition key.</summary>
        public void UpdateCustomerConfig()
        {
            GalvelioServiceFactory.getRestAPI()?.setCustomerKey(VersionUtil.CustomerizedKey);
        }
    }
}
