using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Response;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedCore.Server;
using SharedResources.Resources;

namespace DalviDex.AssistedLiving.Request
{
    public class YubiKeyAuthenticationRequest : AbstractAuthenticateRequest
    {
        private readonly String DEBUG_TAG = "YubiKeyLoginRequest";


        /// <summary>
        /// Gets or sets the resources username. This value is pre-filled when requesting the Nfc card
        /// </summary>
        /// <value>The username.</value>
        public String Username { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the resources password. This value is pre-filled when requesting the Nfc card
        /// </summary>
        /// <value>The password.</value>
        public String Password { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the YubicoOTP value. This is the value fetched by the phone from the YubiKey (Only available after the authentication flows)
        /// </summary>
        /// <value>The raw Yubico OTP.</value>
        public string YubicoOTP { get; internal set; } = string.Empty;

        /// <summary>
        /// Gets or sets the maximum amount of time allowed for the authentication to take place.
        /// This only pertains to the YubiKey Authentication
        /// </summary>
        /// <value>The authentication timeout.</value>
        public TimeSpan AuthenticationTimeout { get; set; } = TimeSpan.FromSeconds(20);


        /// <summary>
        /// Default constructor - setup default values
        /// </summary>
        public YubiKeyAuthenticationRequest()
        {
            // Automatic data refresh is turned off because the login flow decides itself whether
            // to refresh the cache.
            RefreshDataCache = false; //Override the default behaviour -- we will use this behaviour to control the process manually
            MaxDataCacheAgeHours = 48;


            RefreshAccessCache = false; //Override the default behaviour -- this felt appropriate for YubiKey authentication
            MaxAccessCacheAgeHours = 24;

            // Forcing online login keeps an offline fallback from bypassing the key check.
            OnlineLoginRequired = true; //YubiKey authentication requires connection to SOL Server ;)
        }


        /// <inheritdoc/>
        protected async override Task VerifyPreconditions()
        {
            // The base checks run first, so their errors take priority over the connection and NFC
            // checks.
            await base.VerifyPreconditions();

            //Yubikey authentication requires LoginRequest be called with ensureSolConnection TRUE
            var currentConnectionStatus = await Core.ConnectionStatus.GetConnectionStatus<ServerConnection>(true);
            // Any state other than Connected fails here, because the OTP can only be checked by
            // the server.
            if (currentConnectionStatus != ServerConnectionState.Connected)
                throw new AssistedLivingException(AssistedLivingErrorCode.LoginOnlineIsRequiredForYubiKey);

            //Yubikey authentication requires NFC reader to be available
            if (!Core.NfcManager.IsAvailable)
                throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.NfcNotAvailable);
        }


        /// <inheritdoc/>
        /// <param name="response">Response to assign result</param>
        internal async override Task<Resource> PerformLogin(AuthenticateResponse response)
        {
            Logger.Debug(DEBUG_TAG, "Performing login");

            //If YubicoOTP value was not passed to the request, we automatically launch the Nfc scan
            if (string.IsNullOrEmpty(YubicoOTP))
            {
                Logger.Debug(DEBUG_TAG, "Awaiting YubiKey NFC reading");

                UpdateStatus(SharedResource.AwaitingYubiKeyAuthentication);

                try
                {
                    Core.NfcManager.IsActivated = true;
                    Logger.Debug(DEBUG_TAG, "Launched NFC scan request");

                    var nfcRequest = new StartPrecisionNfcScanRequest
                    {
                        ScanTimeout = AuthenticationTimeout
                    };
                    nfcRequest.SetExecutingCore(Core);
                    var nfcScanResponse = await nfcRequest.Process();

                    Logger.Debug(DEBUG_TAG, "NFC reading authentication done");
                    if (nfcScanResponse.NfcScannedTag != null)
                    {
                        Logger.Debug(DEBUG_TAG, "NFC tag was read: " + nfcScanResponse.NfcScannedTag.Id.MaskWithStars() + " (Rtd: " + nfcScanResponse.NfcScannedTag.Rtd.MaskWithStars() + ")");
                        // The OTP is taken as everything after the last '/' of the tag's record
                        // text; if there is no '/', LastIndexOf gives -1 and the whole text is
                        // kept.
                        YubicoOTP = nfcScanResponse.NfcScannedTag.Rtd.Substring(nfcScanResponse.NfcScannedTag.Rtd.LastIndexOf('/') + 1); //Get only what happens after the last '/'

                        // Every '#' is removed, not only a trailing one, so an OTP that itself
                        // held '#' would be altered.
                        YubicoOTP = YubicoOTP.Replace("#", ""); //Emulated NFC keyboard in the YubiKeys append a '#' at the end of the string
                    }
                    else if (nfcScanResponse.HasBeenCancelled)
                    {
                        Logger.Info(DEBUG_TAG, "Nfc request was cancelled");
                    }
                    else
                    {
                        Logger.Debug(DEBUG_TAG, "No NFC tag was scanned.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(DEBUG_TAG, $"Failed to scan Yubikey. Ex: {ex}", ex);

                    if (ex is TimeoutException)
                    {
                        Logger.Debug(DEBUG_TAG, "We failed to do NFC reading in time -- cancel and die");
                    }

                    // Every scan failure, including a timeout, is reported as one error code; the
                    // original exception is only logged.
                    throw new AssistedLivingException(AssistedLivingErrorCode.FailedToReadYubiKey);
                }
                finally
                {
                    // The reader is switched off whether the scan succeeds, is cancelled or
                    // throws, so it is never left active after this method.
                    Core.NfcManager.IsActivated = false;
                }

                //If we did not gather a yubicoOTP by this point we must fail
                if (string.IsNullOrEmpty(YubicoOTP))
                    throw new AssistedLivingException(AssistedLivingErrorCode.FailedToReadYubiKey);
            }

            //We request the data from SOL Server 
            UpdateStatus(SharedResource.CoreStatusAuthenticatingUser);
            Logger.Debug(DEBUG_TAG, "Logging in with YubiKey data");
            var serverLoginResponse = await Core.AssistedLivingManager.Server.YubiKeyLogin(Username, Password, YubicoOTP);

            // A null server reply is treated as a communication failure, not as bad credentials.
            if (serverLoginResponse == null)
                throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.CommandFailed); //Communication Failed

            //Run common post login actions (like data-sync)
            await PerformCommonPostOnlineLoginActions(serverLoginResponse.SessionToken, serverLoginResponse.DataEncryptionKey);
            // Online login is flagged before the cache check, so the response says online even if
            // the user is then refused against the cache.
            response.IsLoggedInOnline = true;


            Logger.Debug(DEBUG_TAG, "Verifying user against existing cache...");
            var loggedInResource = CheckLogin(await Core.AssistedLivingManager.Model.GetAllResources()); //Does not block UI thread


            //Invalid login -- try to seek a change in the data cache before finally disallowing login
            if (loggedInResource == null)
            {
                Logger.Debug(DEBUG_TAG, "Failed user verification against existing cache, Syncing BasicData before second login attempt...");

                //Sync BasicData cache and try again (AssistedLivingManager.Model.GetAllResources() will encrypt and cache new data)
                UpdateStatus(SharedResource.CoreStatusSynchronizing);
                // The refresh runs manually here because the constructor turns automatic data
                // refresh off.
                var success = await RefreshBasicDataCache();
                if (!success)
                    throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.CommandFailed);


                Logger.Debug(DEBUG_TAG, "Verifying user against new cache...");
                UpdateStatus(SharedResource.CoreStatusAuthenticatingUser);
                loggedInResource = CheckLogin(await Core.AssistedLivingManager.Model.GetAllResources()); //Does not block UI thread

                if (loggedInResource == null)
                    throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.CommandFailed);
            }

            Logger.Debug(DEBUG_TAG, "Valid resource found -- store YubicoOTP in resource for future integration purpose.");
            // The password-change flag comes from the server reply, not from the cached record, so
            // it reflects the current server state.
            loggedInResource.MustChangePassword = serverLoginResponse.MustChangePassword;

            await PerformCommonPostLoginActions(loggedInResource, serverLoginResponse.SessionToken, serverLoginResponse.SessionToken);
            return loggedInResource;
        }

        /// <summary>
        /// Returns null when no record matches, including when the collection is empty.
        /// </summary>
        private Resource CheckLogin(ResourceCollection collection)
        {
            Resource resource = null;

            foreach (var res in collection)
            {
                // The username match ignores case, while the password must hash to exactly the
                // stored value using that record's own salt. The first matching record wins.
                if (res.LoginName.ToUpper().Equals(Username.ToUpper()) && res.PasswordValue.Equals(HashHelper.HashPassword(Password, res.PasswordSalt)))
                {
                    Logger.Debug(DEBUG_TAG, "Login successful");
                    resource = res;
                    break;
                }
            }

            return resource;
        }
    } //Class
} //Namespace
