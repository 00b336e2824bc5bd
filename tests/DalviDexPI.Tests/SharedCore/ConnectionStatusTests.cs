/*
 * Runs a real HTTP listener on a loopback port that answers /Heartbeat with a fixed JSON body, and
 * checks what ConnectionStatusManager reports for a server connection that calls it. The status
 * moves through three cases: ready while the listener serves, not reachable once it is stopped,
 * and no internet once the test connectivity reports no access. The test registers its own
 * IConnectivity in the global DependencyService before building the manager, and re-registers the
 * platform one in finally.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SharedCore.Server;
using SharedCore.Server.Interfaces;
using SharedCore.Time;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    /// <summary>
    /// The collection keeps this test serial with others that change the same global services.
    /// </summary>
    [Collection("SharedCore services")]
    public class ConnectionStatusTests
    {
        /// <summary>
        /// ServerTimeUtc has seven fractional digits, yet the test expects 123 ms exactly, so the
        /// stored time must be cut to whole milliseconds: .1234567 s becomes 123 ms.
        /// </summary>
        private const string HeartbeatBody = "{\"ApplicationName\":\"Care\",\"ApplicationVersion\":\"2.3.4\",\"ServerTimeUtc\":\"2024-05-01T10:00:00.1234567\"}";

        private class HeartbeatApi : IServerApi
        {
            private readonly RestClient restClient = new RestClient(false);
            private readonly string serverUrl;

            public HeartbeatApi(string serverUrl)
            {
                this.serverUrl = serverUrl;
            }

            public string UserAgent { get; set; } = string.Empty;

            /// <summary>
            /// Sends a GET to /Heartbeat with the current UserAgent as its only header.
            /// </summary>
            public Task<HttpResponseMessage> GetHeartbeat()
            {
                List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("User-Agent", UserAgent) };
                return restClient.DoRequest(serverUrl + "/Heartbeat", HttpMethod.Get, string.Empty, string.Empty, headers, true, 5, false);
            }
        }

        private class HeartbeatServerConnection : AbstractServerConnection<HeartbeatApi>
        {
            public HeartbeatServerConnection(HeartbeatApi api) : base(api)
            {
            }
        }

        /// <summary>
        /// The network access of the phone, as the test sets it.
        /// </summary>
        private class TestConnectivity : IConnectivity
        {
            /// <summary>
            /// Starts with internet access, so the first status check can reach the server.
            /// </summary>
            public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

            public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            /// <summary>
            /// The value is set before the event is raised synchronously, so handlers see the new
            /// access.
            /// </summary>
            public void Change(NetworkAccess access)
            {
                NetworkAccess = access;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
            }
        }

        /// <summary>
        /// GetContextAsync throws once the listener is stopped, which ends the loop; every request
        /// gets the heartbeat body, with 200 only for /Heartbeat and 404 otherwise.
        /// </summary>
        private static async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                byte[] body = Encoding.UTF8.GetBytes(HeartbeatBody);
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/Heartbeat" ? 200 : 404;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Binding port 0 lets the system choose a free loopback port, which is read back and
        /// released for the listener.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task TheHeartbeatOfALocalServerGivesItsConnectionStatus()
        {
            // The core is built only for its construction; the instance is not kept.
            _ = new PipelineTestCore();
            TestConnectivity connectivity = new TestConnectivity();
            // Registered before the manager is built, so the manager uses the test connectivity.
            DependencyService.RegisterSingleton<IConnectivity>(connectivity);
            HttpListener listener = new HttpListener();
            try
            {
                ConnectionStatusManager connectionStatus = new ConnectionStatusManager();
                string serverUrl = $"http://127.0.0.1:{FreePort()}";
                listener.Prefixes.Add(serverUrl + "/");
                listener.Start();
                // Serving runs in the background and is awaited only after the listener is
                // stopped.
                Task serving = Serve(listener);
                HeartbeatServerConnection server = new HeartbeatServerConnection(new HeartbeatApi(serverUrl));
                Assert.True(connectionStatus.AddServer(server));

                Assert.Equal(ServerConnectionState.ConnectionReady, await connectionStatus.GetConnectionStatus<HeartbeatServerConnection>());
                // Server name and version are read from the heartbeat body.
                Assert.Equal("Care", server.ServerName);
                Assert.Equal("2.3.4", server.ServerVersion.ToString());
                Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, 123, DateTimeKind.Utc), TimeManager.LastKnownServerTimeUTC);

                listener.Stop();
                // Stop makes GetContextAsync throw, so Serve returns and this await completes.
                await serving;
                // With nothing listening, a direct heartbeat fails.
                Assert.False(await server.Heartbeat());
                Assert.Equal(ServerConnectionState.ServerNotReachable, await connectionStatus.GetConnectionStatus<HeartbeatServerConnection>(false));
                // The failed heartbeat's exception is kept for the connection.
                Assert.NotNull(connectionStatus.GetLastHeartBeatException<HeartbeatServerConnection>());

                ConnectionStateEventArgs change = null;
                // Change raises the event synchronously, so the handler has set change before the
                // next assertion.
                connectionStatus.InternetConnectionChanged += (sender, e) => change = e;
                connectivity.Change(NetworkAccess.None);
                Assert.False(change.HasInternetConnection);
                Assert.Equal(ServerConnectionState.NoInternetConnection, await connectionStatus.GetConnectionStatus<HeartbeatServerConnection>());
            }
            finally
            {
                // Closing and re-registering the platform connectivity run even on failure, so
                // later tests do not get the test connectivity.
                listener.Close();
                DependencyService.Register<IConnectivity, ConnectivityImplementation>();
            }
        }
    }
}
