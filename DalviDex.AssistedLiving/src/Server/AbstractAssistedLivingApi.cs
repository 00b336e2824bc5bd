/*
 * Base for REST API clients. Subclasses supply a debug tag and call endpoints through the shared
 * RestClient, building URLs from serverUrl or baseUrl and sending the headers from GetHeaders.
 * Setup must run first, because every URL and header is built from fields that start as empty
 * strings. SetSessionToken can swap the session token later. GetHeaders builds a new list on each
 * call, so each request picks up the current token and a freshly stamped user agent.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Server.Interfaces;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.Server
{
    /// <summary>
    /// Renrito Care Backend API wrapper. This class contains functions to call the Renrito Care REST API
    /// </summary>
    public abstract class AbstractAssistedLivingApi
    {
        /// <summary>
        /// Tag passed to every Logger.Debug call in this class; each subclass chooses its own.
        /// </summary>
        protected abstract string DEBUG_TAG { get; }

        #region Constant values

        protected const string HEADER_API_KEY = "Api-Key";
        protected const string HEADER_APP_TOKEN = "App-Token";
        protected const string HEADER_USER_AGENT = "User-Agent";
        protected const string HEADER_SESSION_TOKEN = "Session-Token";

        #endregion

        #region Private values

        protected readonly RestClient restClient;

        protected string baseUrl = string.Empty;
        protected string serverUrl = string.Empty;
        protected string apiKey = string.Empty;
        protected string appToken = string.Empty;
        protected string userAgent = string.Empty;
        protected string sessionToken = string.Empty;

        #endregion

        #region Public properties

        public string UserAgent
        {
            get
            {
                // Recomputed on every read, so each header list from GetHeaders carries the time
                // of that call: the stored agent followed by "; U=" and the formatted current
                // time.
                string dateTimeExtension = "; U=" + DateTimeHandler.GetISO8601UTCString(TimeManager.GetTimeLocal());
                return userAgent + dateTimeExtension;
            }
            set
            {
                Logger.Debug(DEBUG_TAG, "USER_AGENT Changed = " + value);
                userAgent = value;
            }
        }
        #endregion

        #region Constructors & setup
        protected AbstractAssistedLivingApi()
        {
            restClient = new RestClient(false);
        }

        public void Setup(string serverUrl, string apiKey, string appToken, string userAgent, string sessionToken)
        {
            this.serverUrl = serverUrl;
            // Versioned root for endpoints, e.g. serverUrl "host" gives "host/AssistedLiving/V1";
            // the heartbeat below uses serverUrl directly instead.
            this.baseUrl = serverUrl + "/AssistedLiving/V1";
            this.apiKey = apiKey;
            this.appToken = appToken;
            this.userAgent = userAgent;
            this.sessionToken = sessionToken;

            Logger.Debug(DEBUG_TAG, "Creating BackenAPI");
            Logger.Debug(DEBUG_TAG, "BaseUrl = " + baseUrl);
            // The API key and session token are logged masked; the app token is not logged at all.
            Logger.Debug(DEBUG_TAG, "API_KEY = " + apiKey.MaskWithStars());
            Logger.Debug(DEBUG_TAG, "USER_AGENT = " + userAgent);

            if (!string.IsNullOrWhiteSpace(sessionToken))
            {
                Logger.Debug(DEBUG_TAG, "SESSION_TOKEN = " + sessionToken.MaskWithStars());
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "SESSION_TOKEN = string.Empty");
            }
        }
        #endregion

        #region Endpoints (sorted alphabetically by name)
        public Task<HttpResponseMessage> GetHeartbeat()
        {
            // The heartbeat path sits outside the versioned root, and its headers are built fresh
            // for this request.
            return restClient.DoRequest(serverUrl + "/Heartbeat", HttpMethod.Get, string.Empty, string.Empty, GetHeaders(), true, 15, false);
        }
        #endregion

        #region Other methods

        public bool SetSessionToken(string token)
        {
            Logger.Debug(DEBUG_TAG, "SESSION_TOKEN Changed = " + sessionToken.MaskWithStars());
            this.sessionToken = token;
            return true;
        }
        
        public string GetSessionToken()
        {
            return this.sessionToken;
        }
        
        public void SetRestClientAuthenticator(IRestClientAuthenticator authenticator)
        {
            Logger.Debug(DEBUG_TAG, "Setting RestClient authenticator to " + authenticator);
            // Replaces the authenticator on the one RestClient this instance owns, so it applies
            // to every later request made through this object.
            this.restClient.Authenticator = authenticator;
        }

        #endregion

        #region Internal methods
        protected List<KeyValuePair<string, string>> GetHeaders()
        {
            // The session token is sent even when empty. Header order is session token, API key,
            // app token, user agent.
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(HEADER_SESSION_TOKEN, this.sessionToken),
                new KeyValuePair<string, string>(HEADER_API_KEY, this.apiKey),
                new KeyValuePair<string, string>(HEADER_APP_TOKEN, this.appToken),
                new KeyValuePair<string, string>(HEADER_USER_AGENT, this.UserAgent),
            };
        }

        protected string GetOrganizationParameters(List<string> organizationsIds, string par = "")
        {
            StringBuilder orgPars = new StringBuilder(par);

            // An empty list returns par unchanged. With ids ["a","b"] and par "", the result is
            // "?organizationId=a&organizationId=b". With par "?x=1", it is
            // "?x=1&organizationId=a&organizationId=b".
            foreach (string id in organizationsIds)
            {
                // A whitespace-only par is discarded here rather than kept.
                if (string.IsNullOrWhiteSpace(orgPars.ToString()))
                { // must start with ?, then if we have more & may be used
                    orgPars = new StringBuilder("?organizationId=");
                }
                else
                {
                    orgPars.Append("&organizationId=");
                }

                orgPars.Append(id);
            }

            return orgPars.ToString();
        }

        #endregion
    }
}
