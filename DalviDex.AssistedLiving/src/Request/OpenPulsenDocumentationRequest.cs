/*
 * Two logged-in requests. The first allows only certain login methods, builds a Pulsen link from
 * the two-factor token, the client's external id and the installation id in the app token, and
 * opens it through a nested OpenAppRequest. The second may activate the screen lock, requires
 * ClientId and Page, and then submits a report of which client page the current user viewed, on
 * which device and in which organization.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Helpers;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.Request
{
    /// <summary>
    /// Fails with a settings error or a missing-parameters error before any link is built, and with
    /// an app-level error if the built link cannot be opened.
    /// </summary>
    public class OpenPulsenDocumentationRequest : AbstractLoggedInRequest<OpenPulsenDocumentationResponse>
    {
        /// <summary>
        /// Defaults to empty, so the caller must set it or the request fails the missing-parameters
        /// check.
        /// </summary>
        public string ClientExternalId { get; set; } = string.Empty;
        
        protected override async Task<OpenPulsenDocumentationResponse> ProcessRequest()
        {
            // The setting is read again for each comparison; any value other than Siths,
            // SoftSiths, YubiKey or Saml stops the request with
            // SettingsDoesNotAllowForFunctionality.
            if (Core.Settings.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType) !=
                LoginMethod.Siths &&
                Core.Settings.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType) !=
                LoginMethod.SoftSiths &&
                Core.Settings.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType) !=
                LoginMethod.YubiKey &&
                Core.Settings.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType) !=
                LoginMethod.Saml)
            {
                Logger.Warn("ActiveClientActivityPage", "Login method is NOT Siths, SoftSiths or Yubico!");
                throw new SharedCoreException(SharedCoreErrorCode.SettingsDoesNotAllowForFunctionality);
            }


            // The same token is passed on whichever of the allowed login methods is active.
            var sithsSessionId =
                Core.AssistedLivingManager.Authorization.TwoFactorAuthenticationToken; // Also used when using Yubico
            const string pulsenKey = "PULSEN_KEY_PLACEHOLDER";
            var clientExternalId = ClientExternalId;


            // Both values must be non-empty, so a session without a two-factor token is rejected
            // here rather than producing a broken link.
            if (string.IsNullOrEmpty(sithsSessionId) || string.IsNullOrEmpty(clientExternalId))
            {
                Logger.Warn("ActiveClientActivityPage",
                    "Missing SITHS session id or client's external id");
                throw new SharedCoreException(SharedCoreErrorCode.MissingParameters);
            }

            // The installation id placed in the link comes from the payload of the app token
            // setting, parsed as a JWT.
            var decodedToken = new RenritoCareJwt(
                Core.Settings.GetCoreSetting<string>(
                    SharedCore.Settings.SharedSettingTypes.AppToken));
            var url =
                PulsenSecurity.GenerateLink(pulsenKey, sithsSessionId, clientExternalId,
                    Core.Settings.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType),
                    decodedToken.Payload.InstallationId);

            Logger.Debug("ActiveClientActivityPage", "Generated Pulsen-integration URL");

            // The nested request runs on this same core and carries the core token with the
            // generated URL; SetExecutingCore binds it before Process is called.
            var response = await new OpenAppRequest
                {
                    Token = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.CoreToken),
                    Uri = url
                }.SetExecutingCore(Core)
                .Process();

            // A link that does not open is reported as MissingExternalAppDocumentation rather than
            // as a generic failure.
            if (!response.URLOpenedSuccessfully)
            {
                throw new AssistedLivingException(AssistedLivingErrorCode.MissingExternalAppDocumentation);
            }

            return new OpenPulsenDocumentationResponse();
        }
    }

    public class ClientInformationDisplayedRequest : AbstractLoggedInRequest<ClientInformationDisplayedResponse>
    {
        public string ClientId { get; set; } = string.Empty;

        public string Page { get; set; } = string.Empty;

        public bool IgnoreScreenLock { get; set; }

        /// <summary>
        /// The base checks run first and the screen lock may be activated before ClientId and Page
        /// are validated, so the lock can engage even when validation then throws.
        /// </summary>
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
            
            var shouldLock = Core.ShouldApplicationLockBeActive();
            if (shouldLock && !IgnoreScreenLock)
            {
                await Core.ActivateScreenLockInternal();
            }
            
            if (string.IsNullOrWhiteSpace(ClientId))
            {
                throw new SharedCoreException(SharedCoreErrorCode.MissingParameters, "ClientId is required for this request");
            }
            if (string.IsNullOrWhiteSpace(Page))
            {
                throw new SharedCoreException(SharedCoreErrorCode.MissingParameters, "Page is required for this request");
            }
        }

        protected override async Task<ClientInformationDisplayedResponse> ProcessRequest()
        {
            var report = new Model.Reports.ClientInformaionViewedReport();
            report.Created = SharedCore.Time.TimeManager.GetTimeUTC();
            // A new Guid is used on each call, so every display of a page produces a separate
            // report even for the same client and page.
            report.ObjectId = Guid.NewGuid().ToString();
            report.ClientId = ClientId;
            report.DeviceId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId);
            report.Created = SharedCore.Time.TimeManager.GetTimeUTC();
            // Organization and user are taken from the current authorization state at the moment
            // of the call.
            report.OrganizationId = Core.AssistedLivingManager.Authorization.CurrentOrganizationId;
            report.ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId;
            report.PagePath = Page;
            await Core.AssistedLivingManager.cacheManager.ReportHandler.SubmitReport(report, false);
            return new ClientInformationDisplayedResponse();
        }
    }
}
