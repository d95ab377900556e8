/*
 * Gives each test a meeting server on a free loopback port, plus a RestAPI client pointed at it.
 * Tests add users directly to the server data. Then they use Next to wait for callback results
 * with a timeout, so a lost callback fails the test instead of hanging it. Dispose stops the
 * server after each test.
 */
using System;
using System.Collections.Concurrent;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using Xunit;

namespace FenmeVex.Tests
{
    /// <summary>The meeting-server stand-in on a free loopback port and a RestAPI pointed at it.</summary>
    public class ServerTest : IDisposable
    {
        protected readonly MeetingServer.MeetingServer server;
        protected readonly RecordingCallbacks callbacks = new RecordingCallbacks();
        protected readonly RestAPI api;

        public ServerTest()
        {
            server = MeetingServer.MeetingServer.StartOnFreePort(new MeetingServer.ServerData());
            api = new RestAPI(callbacks, null, WinDeviceType.PC_CLIENT);
            // The server is started before this call, so its Address already holds the chosen
            // port.
            api.setServerAddress(new DBAddressInfo { mServerAddress = server.Address });
        }

        protected MeetingServer.User AddUser(string account, string password, Action<MeetingServer.User> set = null)
        {
            var user = new MeetingServer.User { id = server.Data.NewId(), account = account, password = password, displayName = account.ToUpper() };
            // Runs before the user is added, so custom flags are already set when the server can
            // see the user.
            set?.Invoke(user);
            server.Data.Users.Add(user);
            return user;
        }

        protected static T Next<T>(BlockingCollection<T> results)
        {
            // Waits up to 20 seconds and then fails with a message instead of blocking forever.
            Assert.True(results.TryTake(out T item, TimeSpan.FromSeconds(20)), "no result arrived");
            return item;
        }

        public void Dispose() => server.Dispose();
    }
}
