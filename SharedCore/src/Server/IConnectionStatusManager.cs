/*
 * Describes a registry of server connections together with the device's network state: current and
 * previous access and connection type, and an event for internet connectivity changes. Servers sit
 * in a dictionary keyed by Type, and every generic member picks its server only through the type
 * parameter T, so AddServer is the only member that takes a server instance. Each server has its
 * own heartbeat-based status, last heartbeat exception and communication-disabled flag.
 */
using SharedCore.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SharedCore.Server
{
    public interface IConnectionStatusManager
    {
        NetworkAccess CurrentAccess { get; }
        ConnectionType CurrentConnection { get; }
        bool HasInternetConnection { get; }
        NetworkAccess PreviousAccess { get; }
        ConnectionType PreviousConnection { get; }

        Dictionary<Type,IAbstractServerConnection<IServerApi>> Servers { get; }

        event EventHandler<ConnectionStateEventArgs> InternetConnectionChanged;

        bool AddServer<T>(T server) where T : IAbstractServerConnection<IServerApi>;

        Task<ServerConnectionState> GetConnectionStatus<T>(bool doHeartbeat = true) where T : IAbstractServerConnection<IServerApi>;

        ConnectionType GetConnectionType();

        Exception GetLastHeartBeatException<T>() where T : IAbstractServerConnection<IServerApi>;

        bool HasServer<T>() where T : IAbstractServerConnection<IServerApi>;

        bool IsServerCommunicationDisabled<T>() where T : IAbstractServerConnection<IServerApi>;

        void RemoveAllServers();

        bool RemoveServer<T>() where T : IAbstractServerConnection<IServerApi>;

        bool SetServerCommunicationDisabled<T>(bool value) where T : IAbstractServerConnection<IServerApi>;
    }

    /// <summary>
    /// Values start at 1, so default(ServerConnectionState), which is 0, matches no member.
    /// </summary>
    public enum ServerConnectionState : int
    {
        Unknown = 1,
        ServerNotReachable = 2,
        NoServerApiConnection = 3,
        NoInternetConnection = 4,
        /// <summary>
        /// ConnectionReady is 5, and every alias below has that same value, so each compares equal
        /// to it, and Enum.ToString on 5 may return any one of these names.
        /// </summary>
        ConnectionReady = 5,

        // Other names the parts use for a ready connection.
        Connected = ConnectionReady,
        Online = ConnectionReady,
        Ok = ConnectionReady,
        ServerAndInternetOnline = ConnectionReady,
        STATUS_AVAILABLE = ConnectionReady,
        CONNECTED = ConnectionReady,
        Authenticated = ConnectionReady,
        SERVER_ONLINE = ConnectionReady,
        Fully_connected = ConnectionReady,
        Enabled = ConnectionReady,
        CanConnect = ConnectionReady,
        Available = ConnectionReady
    }
}
