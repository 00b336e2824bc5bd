using SharedCore.Server.Interfaces;

namespace DalviDex.AssistedLiving.Server
{
    public interface ICommonAssistedLivingApi : IServerApi
    {
        /// <summary>
        /// Sets the session token used with server calls.
        /// </summary>
        /// <param name="token">The session token.</param>
        /// <returns>True if the session token was valid</returns>
        bool SetSessionToken (string token);

		/// <summary>
		/// The session token used with server calls.
		/// </summary>
		/// <returns>The session token.</returns>
		string GetSessionToken ();

        /// <summary>
        /// Sets the authenticator that will be used on every rest call with this api.
        /// </summary>
        void SetRestClientAuthenticator(IRestClientAuthenticator authenticator);

        /// <summary>
        /// The session token given here becomes the initial token, and SetSessionToken can replace
        /// it later.
        /// </summary>
        void Setup(string serverUrl, string apiKey, string appToken, string userAgent, string sessionToken);
    }
}
