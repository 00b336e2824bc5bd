/*
 * Contract for a server connection typed by an IServerApi, with T covariant through out. It covers
 * a heartbeat whose force flag defaults to true, the last heartbeat results and errors, server
 * version and name, user-agent updates, HTTP status checks, and an OnSessionInvalid event that
 * carries a string.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using SharedCore.Model;
using SharedCore.Server.Interfaces;

namespace SharedCore.Server
{
    public interface IAbstractServerConnection<out T> where T : IServerApi
    {
        bool DisableServerCommunication { get; set; }
        TimeSpan HeartbeatDelay { get; set; }
        SoftwareVersion ServerVersion { get; }
        string LastHeartbeatUtcString { get; }
        bool LastKnownAPIState { get; }
        Exception LastKnownHeartbeatException { get; }
        string ServerName { get; }
        DateTime LastSuccessfulHeartbeat { get; }
        
        event EventHandler<string> OnSessionInvalid;

        Task<bool> Heartbeat(bool force = true);

        void UpdateUserAgent(string deviceId, string resourceId, string appVersion);

        bool VerifyHTTPStatusCode(HttpStatusCode httpStatusCode);
    }
}
