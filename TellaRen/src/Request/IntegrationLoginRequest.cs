using System.Threading.Tasks;
using DalviDex.AssistedLiving.Request;
using TellaRen.Response;
using SharedCore;
using SharedCore.Logging;
using SharedResources.Resources;

namespace TellaRen.Request
{
    /// <summary>
    /// Used for consumer solutions with no complex asset management features that wish to simply 
    /// attach to the resourceId provided by an external supplier.
    /// </summary>
    /// <seealso cref="TellaRen.Request.AbstractLoginRequest" />
    public class IntegrationLoginRequest : AbstractLoginRequest
    {
        #region Properties
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username { get; set; } = string.Empty;
        #endregion Properties

        #region Fields
        /// <summary>
        /// The debug tag
        /// </summary>
        private readonly string DEBUG_TAG = "IntegrationLoginRequest";
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="IntegrationLoginRequest"/> class.
        /// </summary>
        public IntegrationLoginRequest()
        {
            // Forces a full data cache sync on every integration login; without server contact the
            // login fails unless a valid cache remains.
            ForceRefreshDataCache = true;
            RefreshDataCache = true;
            RefreshAccessCache = true;
            MaxAccessCacheAgeHours = 0;
            // PerformSoftwareCheck is never read by the shown flow, so the version check still
            // runs here.
            PerformSoftwareCheck = false;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Performs the authentication.
        /// </summary>
        /// <param name="loginResponse">The login response.</param>
        protected override internal async Task PerformAuthentication(LoginResponse loginResponse)
        {
            UpdateStatus(SharedResource.Authenticating);
            var request = new BasicIntegrationAuthenticateRequest();
            request.SetExecutingCore(Core);
            request.Token = Token;

            // Only the external user id is sent; no password is used in this flow.
            request.Username = Username;

            var authenticateResponse = await request.Process();
            loginResponse.IsLoggedInOnline = authenticateResponse.IsLoggedInOnline;
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        /// <returns></returns>
        protected override Task<LoginResponse> ProcessRequest()
        {
            Logger.Debug(DEBUG_TAG, "Processing Integration-login");
            // The base task is started but not awaited, so it may still be running after this
            // method returns.
            var result = base.ProcessRequest();
            // "Ready!" is therefore set while the login may still be in progress, and later status
            // updates from the base flow can overwrite it.
            UpdateStatus("Ready!");
            return result;
        }
        #endregion Methods
    }
}
