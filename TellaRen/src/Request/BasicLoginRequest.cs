using System.Threading.Tasks;
using DalviDex.AssistedLiving.Request;
using TellaRen.Response;
using SharedCore;
using SharedCore.Logging;
using SharedResources.Resources;

namespace TellaRen.Request
{
    /// <seealso cref="TellaRen.Request.AbstractLoginRequest" />
    public class BasicLoginRequest : AbstractLoginRequest
    {
        #region Properties
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; } = string.Empty;
        #endregion Properties

        #region Fields
        /// <summary>
        /// The debug tag
        /// </summary>
        private readonly string DEBUG_TAG = "BasicLoginRequest";
        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicLoginRequest" /> class.
        /// </summary>
        public BasicLoginRequest()
        {
            // The existing cache is reused when valid; the server sync happens only when the cache
            // is invalid.
            ForceRefreshDataCache = false;
            RefreshDataCache = true;
            RefreshAccessCache = false;
            MaxAccessCacheAgeHours = 48;
            // The flags set here are only ever read in this constructor; AbstractLoginRequest
            // checks the software version on every login whatever this is set to.
            PerformSoftwareCheck = true;
        }

        #region Methods
        /// <summary>
        /// Verifies the preconditions.
        /// </summary>
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
        }

        /// <summary>
        /// Performs the authentication.
        /// </summary>
        /// <param name="response">The response.</param>
        protected override internal async Task PerformAuthentication(LoginResponse response)
        {
            Logger.Debug(DEBUG_TAG, "Performing login");

            UpdateStatus(SharedResource.Authenticating);
            var request = new BasicAuthenticateRequest();
            request.SetExecutingCore(Core);
            // The outer request's token is passed on so authentication runs under the same license
            // context.
            request.Token = Token;

            request.Username = Username;
            request.Password = Password;

            var authenticateResponse = await request.Process();
            // Copies the online or offline result of the password check into the login response.
            response.IsLoggedInOnline = authenticateResponse.IsLoggedInOnline;
        }
        #endregion Methods
    }
}
