using System;
using System.Net.Http;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.Settings;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;

namespace DalviDex.AssistedLiving.Server
{
    /// <summary>
    /// Base of the connections to the care backend (DalviDex.AssistedLiving, DalviDex.AssistedLiving.Communication, DalviDex.AssistedLiving.DigitalKey, DalviDex.AssistedLiving.PersonalAssistance, DalviDex.AssistedLiving.TimeAndAttendance): sets its API up from
    /// the registration settings and carries the session token and the HMAC authenticator.
    /// </summary>
    public abstract class AbstractAssistedLivingServerConnector<TApi> : AbstractServerConnection<TApi> where TApi : ICommonAssistedLivingApi
    {
        private const string DEBUG_TAG = "AbstractAssistedLivingServerConnector";

        protected readonly ISettingsManager settingsManager;

        private readonly ICommonAssistedLivingAuthorization authorization;

        protected AbstractAssistedLivingServerConnector(ICommonAssistedLivingAuthorization authorization, ISettingsManager settings, TApi serverApi) : base(serverApi)
        {
            this.authorization = authorization;
            this.authorization.AuthorizationChanged += Authorization_AuthorizationChanged;
            settingsManager = settings;
        }

        /// <summary>
        /// A login or logout hands its session token (and its user, in the user agent) to every
        /// module's connection, not only to the one that logged in.
        /// </summary>
        private Task Authorization_AuthorizationChanged(SharedCore.Authorization.AuthorizationChangedEventArgs args)
        {
            Setup();
            return Task.CompletedTask;
        }

        /// <summary>
        /// The backend address stored at registration.
        /// </summary>
        protected string ServerSettings => settingsManager.GetCoreSetting<string>(AssistedLivingSettingTypes.WebServiceURL);

        /// <summary>
        /// For requests that send a file as it is rather than JSON through the API.
        /// </summary>
        protected HttpClient HttpClient { get; } = new HttpClient();

        /// <summary>
        /// The device id handed out at registration; an integer as a string.
        /// </summary>
        protected string DeviceId => settingsManager.GetCoreSetting<string>(SharedSettingTypes.DeviceId);

        /// <summary>
        /// Must run after registration has stored the URL, API key and app token, and again when
        /// they change.
        /// </summary>
        public void Setup()
        {
            string serverUrl = settingsManager.GetCoreSetting<string>(AssistedLivingSettingTypes.WebServiceURL);
            string apiKey = settingsManager.GetCoreSetting<string>(AssistedLivingSettingTypes.ApiKey);
            string appToken = settingsManager.GetCoreSetting<string>(SharedSettingTypes.AppToken);
            string userAgent = $"DalviDex/{settingsManager.GetCoreSetting<string>(SharedSettingTypes.AppVersion)}; D={DeviceId}; R={authorization.CurrentUserId}";

            Logger.Debug(DEBUG_TAG, $"Setting up {GetType().Name} against {serverUrl}");
            ServerApi.Setup(serverUrl, apiKey, appToken, userAgent, authorization.SessionToken);
        }

        public bool SetSessionToken(string sessionToken)
        {
            return ServerApi.SetSessionToken(sessionToken);
        }

        public void SetHmacSha256Authenticator(HmacSha256Authenticator authenticator)
        {
            ServerApi.SetRestClientAuthenticator(authenticator);
        }

        /// <summary>
        /// The messages of a 400 answer {"ValidationFailures":[{"Message": ...}]}, each once, one
        /// per line.
        /// </summary>
        protected async Task<string> GetValidationFailureMessage(HttpResponseMessage response)
        {
            string responseText = await response.Content.ReadAsStringAsync();
            JSONValidationFailuresResponse failures = JsonHelper.DeserializeObject<JSONValidationFailuresResponse>(responseText);

            string message = string.Empty;
            foreach (var failure in failures?.ValidationFailures ?? new System.Collections.Generic.List<Objects.JSONValidationFailure>())
            {
                if (!message.Contains(failure.Message))
                {
                    message += failure.Message + Environment.NewLine;
                }
            }

            return message;
        }
    }
}
