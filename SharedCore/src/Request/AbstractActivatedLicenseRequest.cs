using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Response;
using SharedCore.Settings;

namespace SharedCore.Request
{
    /// <summary>
    /// The licence gate: the request runs only on an initialized core whose licence has been
    /// activated by registration, and only for a caller holding the core token that registration
    /// handed out (SharedSettingTypes.CoreToken).
    /// </summary>
    public abstract class AbstractActivatedLicenseRequest<R, C> : AbstractInitializedRequest<R, C> where R : AbstractResponse where C : ISharedCore
    {
        private const string DEBUG_TAG = "AbstractActivatedLicenseRequest";

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            if (!Core.IsCoreRegistered())
            {
                Logger.Warn(DEBUG_TAG, $"{GetType().Name} refused, the core is not registered");
                throw new SharedCoreException(SharedCoreErrorCode.CoreNotRegistered);
            }

            string coreToken = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.CoreToken);
            if (string.IsNullOrEmpty(coreToken) || Token != coreToken)
            {
                Logger.Warn(DEBUG_TAG, $"{GetType().Name} refused, the token does not match the core token");
                throw new SharedCoreException(SharedCoreErrorCode.LicenseDenied);
            }
        }
    }
}
