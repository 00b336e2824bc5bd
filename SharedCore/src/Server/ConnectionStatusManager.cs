/*
 * Tracks the device's network access through the Xamarin.Essentials connectivity service, and
 * keeps a lock-guarded registry of server connections keyed by a type parameter. The constructor
 * reads the current access and profiles, then subscribes to ConnectivityChanged. Each change moves
 * the current values into the Previous properties and raises InternetConnectionChanged only when
 * internet access flips. GetConnectionStatus checks internet first, then registration, then the
 * disabled flag, and only then asks for the server's throttled heartbeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Server.Interfaces;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace SharedCore.Server
{
    /// <summary>
    /// Follows the device's network access and holds the server connections by their type; the
    /// state of a server comes from its heartbeat.
    /// </summary>
    public class ConnectionStatusManager : IConnectionStatusManager
    {
        private const string DEBUG_TAG = "ConnectionStatusManager";

        /// <summary>
        /// Taken by each method here that reads or changes Servers.
        /// </summary>
        private readonly object serversLock = new object();

        public ConnectionStatusManager()
        {
            IConnectivity connectivity = SharedEssentials.GetConnectivity;
            CurrentAccess = connectivity.NetworkAccess;
            CurrentConnection = ToConnectionType(connectivity.ConnectionProfiles);
            // Previous starts equal to Current, so both pairs report the same state until the
            // first change.
            PreviousAccess = CurrentAccess;
            PreviousConnection = CurrentConnection;
            // Until this event fires, the values read above are the only source of state.
            connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        public NetworkAccess CurrentAccess { get; private set; }

        public ConnectionType CurrentConnection { get; private set; }

        public bool HasInternetConnection => CurrentAccess == NetworkAccess.Internet;

        public NetworkAccess PreviousAccess { get; private set; }

        public ConnectionType PreviousConnection { get; private set; }

        /// <summary>
        /// Keyed by the T given to AddServer, not by the object's runtime type, so the same T must
        /// be used to add and to look up.
        /// </summary>
        public Dictionary<Type, IAbstractServerConnection<IServerApi>> Servers { get; } = new Dictionary<Type, IAbstractServerConnection<IServerApi>>();

        public event EventHandler<ConnectionStateEventArgs> InternetConnectionChanged;

        private static ConnectionType ToConnectionType(IEnumerable<ConnectionProfile> profiles)
        {
            // Null profiles become an empty list, which gives NO_CONNECTION.
            List<ConnectionProfile> profileList = profiles?.ToList() ?? new List<ConnectionProfile>();
            // WiFi or Ethernet takes precedence over Cellular: a device with both WiFi and
            // cellular profiles reports WIFI.
            if (profileList.Contains(ConnectionProfile.WiFi) || profileList.Contains(ConnectionProfile.Ethernet))
            {
                return ConnectionType.WIFI;
            }
            if (profileList.Contains(ConnectionProfile.Cellular))
            {
                return ConnectionType.CELLULAR;
            }
            return ConnectionType.NO_CONNECTION;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Captured before the update so the comparison below sees the old value. Internet to
            // ConstrainedInternet raises the event with false, while WiFi to cellular that keeps
            // Internet raises nothing.
            bool hadInternetConnection = HasInternetConnection;

            PreviousAccess = CurrentAccess;
            PreviousConnection = CurrentConnection;
            CurrentAccess = e.NetworkAccess;
            CurrentConnection = ToConnectionType(e.ConnectionProfiles);
            Logger.Info(DEBUG_TAG, $"Connectivity changed: {PreviousAccess}/{PreviousConnection} -> {CurrentAccess}/{CurrentConnection}");

            if (hadInternetConnection != HasInternetConnection)
            {
                InternetConnectionChanged?.Invoke(this, new ConnectionStateEventArgs(HasInternetConnection));
            }
        }

        private IAbstractServerConnection<IServerApi> GetServer<T>()
        {
            lock (serversLock)
            {
                // Null when no server is registered under typeof(T).
                return Servers.TryGetValue(typeof(T), out IAbstractServerConnection<IServerApi> server) ? server : null;
            }
        }

        /// <summary>
        /// False when a server of this type is already held; the first one stays.
        /// </summary>
        public bool AddServer<T>(T server) where T : IAbstractServerConnection<IServerApi>
        {
            lock (serversLock)
            {
                if (Servers.ContainsKey(typeof(T)))
                {
                    return false;
                }
                Servers.Add(typeof(T), server);
                return true;
            }
        }

        public async Task<ServerConnectionState> GetConnectionStatus<T>(bool doHeartbeat = true) where T : IAbstractServerConnection<IServerApi>
        {
            // No internet is reported first, so even an unregistered server gets
            // NoInternetConnection.
            if (!HasInternetConnection)
            {
                return ServerConnectionState.NoInternetConnection;
            }

            IAbstractServerConnection<IServerApi> server = GetServer<T>();
            if (server == null)
            {
                Logger.Debug(DEBUG_TAG, $"No server of type {typeof(T).Name}");
                return ServerConnectionState.NoServerApiConnection;
            }

            // A disabled server counts as not reachable, and no heartbeat is attempted.
            if (server.DisableServerCommunication)
            {
                return ServerConnectionState.ServerNotReachable;
            }

            // Heartbeat(false) honours HeartbeatDelay, so repeated checks within it reuse the last
            // result. With doHeartbeat false, the stored result is read without any request.
            bool apiState = doHeartbeat ? await server.Heartbeat(false) : server.LastKnownAPIState;
            return apiState ? ServerConnectionState.ConnectionReady : ServerConnectionState.ServerNotReachable;
        }

        public ConnectionType GetConnectionType()
        {
            return CurrentConnection;
        }

        public Exception GetLastHeartBeatException<T>() where T : IAbstractServerConnection<IServerApi>
        {
            return GetServer<T>()?.LastKnownHeartbeatException;
        }

        public bool HasServer<T>() where T : IAbstractServerConnection<IServerApi>
        {
            return GetServer<T>() != null;
        }

        public bool IsServerCommunicationDisabled<T>() where T : IAbstractServerConnection<IServerApi>
        {
            // An unregistered server counts as enabled.
            return GetServer<T>()?.DisableServerCommunication ?? false;
        }

        public void RemoveAllServers()
        {
            lock (serversLock)
            {
                Servers.Clear();
            }
        }

        public bool RemoveServer<T>() where T : IAbstractServerConnection<IServerApi>
        {
            lock (serversLock)
            {
                return Servers.Remove(typeof(T));
            }
        }

        /// <summary>
        /// False when no server of this type is held.
        /// </summary>
        public bool SetServerCommunicationDisabled<T>(bool value) where T : IAbstractServerConnection<IServerApi>
        {
            IAbstractServerConnection<IServerApi> server = GetServer<T>();
            if (server == null)
            {
                return false;
            }
            // Set on the connection object itself, so its next Heartbeat sees the new value at
            // once.
            server.DisableServerCommunication = value;
            return true;
        }
    }
}
