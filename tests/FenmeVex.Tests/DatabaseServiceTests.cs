/*
 * Round-trips the server address through DatabaseService over a JSON store in a fresh temp folder,
 * which the finally block always deletes.
 */
using System;
using System.IO;
using FenmeVex.Service;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using Xunit;

namespace FenmeVex.Tests
{
    /// <summary>The program's settings in the core's store (DatabaseService's source is compiled in).</summary>
    public class DatabaseServiceTests
    {
        [Fact]
        public void SavesAndReadsBackTheServerAddress()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fenmevex-" + Guid.NewGuid().ToString("N"));
            try
            {
                var service = new DatabaseService(new JsonDatabaseMgr(folder));
                // An empty folder has nothing saved, so the default server address is reported.
                Assert.Equal("server.vendor.example", service.AddressInfo.mServerAddress);
                service.UpdateServerAddress(new DBAddressInfo { mServerAddress = "http://127.0.0.1:8080", mDisplayAddress = "http://127.0.0.1:8080" });
                // A second service and store over the same folder read the value back, so the
                // update must have reached the folder, not just the first instance.
                Assert.Equal("http://127.0.0.1:8080", new DatabaseService(new JsonDatabaseMgr(folder)).AddressInfo.mServerAddress);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
