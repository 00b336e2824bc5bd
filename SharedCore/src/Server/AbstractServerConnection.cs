/*
 * Runs the heartbeat against a server API, keeps its outcome in public properties, and checks the
 * HTTP status codes of other calls. Heartbeat lets one caller in at a time through a one-slot
 * semaphore. Calls that are not forced are throttled by HeartbeatDelay, measured from the last
 * attempt. Success, a failing status or an exception is recorded in LastKnownAPIState and
 * LastKnownHeartbeatException. A successful body is parsed for the server's name, version and
 * time, and each is kept only when present. VerifyHTTPStatusCode raises OnSessionInvalid on 401.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Model.Mapper;
using SharedCore.Server.Interfaces;
using SharedCore.Time;

namespace SharedCore.Server
{
    /// <summary>
    /// Base of a connection to one server through its API. The heartbeat keeps the server state,
    /// name, version and time that ConnectionStatusManager and TimeManager read.
    /// </summary>
    public abstract class AbstractServerConnection<T> : IAbstractServerConnection<T> where T : IServerApi
    {
        private const string DEBUG_TAG = "AbstractServerConnection";

        /// <summary>
        /// The body a server answers the heartbeat with: its name, its version ("1.2.3") and its
        /// UTC time with seven fraction digits ("2024-05-01T10:00:00.1234567"). An empty body is
        /// allowed; the heartbeat then only tells that the server is reachable.
        /// </summary>
        private class HeartbeatContent
        {
            [JsonProperty("ApplicationName")]
            public string ApplicationName { get; set; }

            [JsonProperty("ApplicationVersion")]
            public string ApplicationVersion { get; set; }

            [JsonProperty("ServerTimeUtc")]
            public string ServerTimeUtc { get; set; }
        }

        /// <summary>
        /// Lets one heartbeat run at a time. A caller that waited may then land inside the throttle
        /// window and get the result just stored.
        /// </summary>
        private readonly SemaphoreSlim heartbeatLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Time of the last attempt, successful or not, by TimeManager's clock. Starting at
        /// MinValue means the first non-forced heartbeat always goes out.
        /// </summary>
        private DateTime lastHeartbeatAttempt = DateTime.MinValue;

        protected AbstractServerConnection(T serverApi)
        {
            ServerApi = serverApi;
        }

        protected T ServerApi { get; }

        public ObjectMapper Mapper { get; protected set; } = new DefaultObjectMapper();

        /// <summary>
        /// When true, Heartbeat returns false without taking the lock or contacting the server.
        /// </summary>
        public bool DisableServerCommunication { get; set; }

        /// <summary>
        /// A heartbeat that is not forced reuses the last result while it is younger than this.
        /// </summary>
        public TimeSpan HeartbeatDelay { get; set; } = TimeSpan.FromSeconds(30);

        public SoftwareVersion ServerVersion { get; private set; } = new SoftwareVersion();

        public string LastHeartbeatUtcString { get; private set; } = string.Empty;

        public bool LastKnownAPIState { get; private set; }

        /// <summary>
        /// Null after a successful heartbeat. Otherwise it holds the thrown exception, or a
        /// SharedCoreException built for a non-success status.
        /// </summary>
        public Exception LastKnownHeartbeatException { get; private set; }

        public string ServerName { get; private set; } = string.Empty;

        /// <summary>
        /// Stays MinValue until the first success; failures leave it unchanged.
        /// </summary>
        public DateTime LastSuccessfulHeartbeat { get; private set; } = DateTime.MinValue;

        public event EventHandler<string> OnSessionInvalid;

        public async Task<bool> Heartbeat(bool force = true)
        {
            if (DisableServerCommunication)
            {
                Logger.Debug(DEBUG_TAG, $"Server communication disabled for {GetType().Name}, no heartbeat");
                // LastKnownHeartbeatException and the other properties keep their earlier values
                // on this path.
                LastKnownAPIState = false;
                return false;
            }

            await heartbeatLock.WaitAsync();
            try
            {
                DateTime now = TimeManager.GetTimeUTC();
                // Example with the default 30 s delay: a non-forced call 10 s after the last
                // attempt returns the stored state, while one after 31 s contacts the server. A
                // stored failure is reused the same way.
                if (!force && now - lastHeartbeatAttempt < HeartbeatDelay)
                {
                    return LastKnownAPIState;
                }

                // Set before the request, so a failing or slow call still starts the throttle
                // window.
                lastHeartbeatAttempt = now;
                try
                {
                    HttpResponseMessage response = await ServerApi.GetHeartbeat();
                    if (response.IsSuccessStatusCode)
                    {
                        // Parse errors are caught inside, so an unreadable body still counts as
                        // success. A failure reading the stream itself is not caught there and
                        // falls to the catch below.
                        await ReadHeartbeatContent(response);
                        LastSuccessfulHeartbeat = TimeManager.GetTimeUTC();
                        LastKnownHeartbeatException = null;
                        LastKnownAPIState = true;
                    }
                    else
                    {
                        Logger.Warn(DEBUG_TAG, $"Heartbeat of {GetType().Name} answered HTTP {(int)response.StatusCode}");
                        LastKnownHeartbeatException = new SharedCoreException(SharedCoreErrorCode.ServerContactFailed, $"Heartbeat answered HTTP {(int)response.StatusCode}");
                        LastKnownAPIState = false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception marks the server down and is kept for
                    // GetLastHeartBeatException.
                    Logger.Warn(DEBUG_TAG, $"Heartbeat of {GetType().Name} failed: {ex.Message}", ex);
                    LastKnownHeartbeatException = ex;
                    LastKnownAPIState = false;
                }

                return LastKnownAPIState;
            }
            finally
            {
                // In finally, so the throttled early return or an exception cannot leave the
                // semaphore held.
                heartbeatLock.Release();
            }
        }

        private async Task ReadHeartbeatContent(HttpResponseMessage response)
        {
            // A null Content is treated as an empty body.
            string body = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync();
            if (string.IsNullOrWhiteSpace(body))
            {
                // An empty body changes no property, so the name, version and time from earlier
                // heartbeats stay.
                return;
            }

            try
            {
                // Dates stay strings: the server time is read with its seven fraction digits.
                HeartbeatContent content = JsonHelper.DeserializeObject<HeartbeatContent>(body);
                // Each field is applied on its own: a body with only ServerTimeUtc updates the
                // time and keeps the earlier name and version.
                if (!string.IsNullOrWhiteSpace(content?.ApplicationName))
                {
                    ServerName = content.ApplicationName;
                }
                if (!string.IsNullOrWhiteSpace(content?.ApplicationVersion))
                {
                    ServerVersion = SoftwareVersion.Build(content.ApplicationVersion);
                }
                if (!string.IsNullOrWhiteSpace(content?.ServerTimeUtc))
                {
                    // Kept exactly as sent, with its seven fraction digits.
                    LastHeartbeatUtcString = content.ServerTimeUtc;
                    TimeManager.SetLastKnownServerTime(content.ServerTimeUtc);
                }
            }
            catch (Exception ex)
            {
                // Only logged. Fields applied before the failing one keep their new values; for
                // example, a name set before SoftwareVersion.Build throws stays set.
                Logger.Warn(DEBUG_TAG, $"Unreadable heartbeat content from {GetType().Name}: {ex.Message}", ex);
            }
        }

        public void UpdateUserAgent(string deviceId, string resourceId, string appVersion)
        {
            // Example: version 2.1, device D1 and resource R1 give a user agent ending in "; D=D1;
            // R=R1". A null argument appears as empty text.
            ServerApi.UserAgent = $"DalviDex/{appVersion}; D={deviceId}; R={resourceId}";
        }

        /// <summary>
        /// True for a 2xx status. Any other status is false; 401 also tells the subscribers of
        /// OnSessionInvalid that the server no longer accepts the session.
        /// </summary>
        public virtual bool VerifyHTTPStatusCode(HttpStatusCode httpStatusCode)
        {
            int statusCode = (int)httpStatusCode;
            // Example: 204 returns true, while 302 and 404 log and return false.
            if (statusCode >= 200 && statusCode < 300)
            {
                return true;
            }

            Logger.Warn(DEBUG_TAG, $"{GetType().Name} got HTTP {statusCode} ({httpStatusCode})");
            if (httpStatusCode == HttpStatusCode.Unauthorized)
            {
                // Handlers run synchronously before this method returns false.
                OnSessionInvalid?.Invoke(this, $"Server answered HTTP {statusCode} ({httpStatusCode})");
            }

            return false;
        }
    }
}
