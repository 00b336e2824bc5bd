/*
 * Performs an online two-factor login and resolves the logged-in resource. VerifyPreconditions
 * first requires an available server connection. PerformLogin then builds a session request from
 * the stored core token, the configured login method and SithsTimeout, and processes it. On a
 * response, it runs the shared post-online-login steps and looks the returned resource id up in
 * the local model. If the lookup misses, it refreshes the basic data cache once and retries.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedResources.Resources;

namespace DalviDex.AssistedLiving.Request
{
	public class SithsAuthenticationRequest : AbstractAuthenticateRequest
	{
		private readonly string DEBUG_TAG = "SithsLoginRequest";

		/// <summary>
		/// Passed to the session request as its AuthenticationTimeout; defaults to 120 seconds.
		/// </summary>
		public TimeSpan SithsTimeout { get; set; } = TimeSpan.FromSeconds(120);

		/// <summary>
		/// Allows cached data up to 48 hours old and access data up to 24 hours old without forcing
		/// a refresh, and requires an online login.
		/// </summary>
		public SithsAuthenticationRequest()
		{
			this.RefreshDataCache = false;
			this.MaxDataCacheAgeHours = 48;
			this.RefreshAccessCache = false;
			this.MaxAccessCacheAgeHours = 24;
			this.OnlineLoginRequired = true;
		}

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            var state = await this.Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
            // Any state other than Available fails here, before any login request is sent.
            if (state != ServerConnectionState.Available)
            {
                throw new AssistedLivingException(AssistedLivingErrorCode.LoginOnlineIsRequiredForSiths);
            }
        }

        internal override async Task<Model.Resource> PerformLogin(AuthenticateResponse response)
		{
			Logger.Debug(this.DEBUG_TAG, "Performing login", "PerformLogin", 394);
			this.UpdateStatus(SharedResource.Authenticating, false, -1);
			// IsSoft is true only when the LoginMethodType setting equals LoginMethod.SoftSiths.
			// CurrentResourceId is left empty because the resource is only known from the
			// response.
			AuthenticateSithsSessionRequest authenticateSithsSessionRequest = new AuthenticateSithsSessionRequest
			{
				Token = this.Core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken),
				CurrentResourceId = string.Empty,
				IsSoft = (this.Core.Settings.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType) == LoginMethod.SoftSiths),
				AuthenticationTimeout = this.SithsTimeout
			};
			// The sub-request is bound to this core before Process runs.
			authenticateSithsSessionRequest.SetExecutingCore(this.Core);
			AuthenticateTwoFactorSessionResponse authenticationResponse = await authenticateSithsSessionRequest.Process();
			if (authenticationResponse != null)
			{
                Logger.Debug(this.DEBUG_TAG, "We got a response!", "PerformLogin", 411);
				// Runs with the new session token and data encryption key before the resource
				// lookup.
				await this.PerformCommonPostOnlineLoginActions(authenticationResponse.SessionToken, authenticationResponse.DataEncryptionKey);
                Logger.Debug(this.DEBUG_TAG, "Matching resource with new cache...", "PerformLogin", 415);
				this.UpdateStatus(SharedResource.CoreStatusAuthenticatingUser, false, -1);
				Resource loggedInResource = await this.Core.AssistedLivingManager.Model.GetResourceByObjectId(authenticationResponse.ResourceId);
				// Only one refresh-and-retry is attempted. A failed refresh or a second miss
				// throws AuthenticationFailed.
				if (loggedInResource == null)
				{
                    Logger.Debug(this.DEBUG_TAG, "Failed user verification against existing cache, Syncing BasicData before second login attempt...", "PerformLogin", 421);
					this.UpdateStatus(SharedResource.CoreStatusSynchronizing, false, -1);
					bool cacheRefreshed = await this.RefreshBasicDataCache();
					if (!cacheRefreshed)
					{
						throw new SharedCoreException(SharedCoreErrorCode.AuthenticationFailed);
					}
                    Logger.Debug(this.DEBUG_TAG, "Verifying user against new cache...", "PerformLogin", 427);
					this.UpdateStatus(SharedResource.CoreStatusAuthenticatingUser, false, -1);
					loggedInResource = await this.Core.AssistedLivingManager.Model.GetResourceByObjectId(authenticationResponse.ResourceId);
					if (loggedInResource == null)
					{
						throw new SharedCoreException(SharedCoreErrorCode.AuthenticationFailed);
					}
				}
				if (loggedInResource != null)
				{
                    Logger.Debug(this.DEBUG_TAG, "Valid resource found -- store Siths session-ID in resource for future integration purpose.", "PerformLogin", 437);
					await this.PerformCommonPostLoginActions(loggedInResource, authenticationResponse.SessionToken, authenticationResponse.SessionId);
					// Cleared after the post-login actions, so the session ends up with no pending
					// password change.
					loggedInResource.MustChangePassword = false;
				}
				response.IsLoggedInOnline = true;
				return loggedInResource;
			}
			// Reached only when Process returned null.
			throw new SharedCoreException(SharedCoreErrorCode.UnknownError);
		}
	}
}
