/*
 * Handles a request that, while no user is logged in, wipes the cached data and permissions and
 * can also clear the stored device Bluetooth address. Preconditions are checked before
 * ProcessRequest runs. The response's NeedRegistration equals the ClearSettings flag, so callers
 * know whether the app has to register again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Request;
using SharedCore.Settings.Model;

using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Settings;

using TellaRen.Settings;

namespace TellaRen.Request
{
    public class ClearSettingsRequest : AbstractInitializedRequest<ClearSettingsResponse, IDigitalKeySupportedCore>
    {
        public Boolean ClearSettings { get; set; }

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
            // Clearing is refused while authorized, so a logged-in user's data cannot be wiped
            // from under them.
            if (Core.AssistedLivingManager.Authorization.IsAuthorized)
            {
                throw new AssistedLivingException(AssistedLivingErrorCode.OperationNotAllowedWhenInLoggedInState);
            }
        }

        protected override async Task<ClearSettingsResponse> ProcessRequest()
        {
            if (Core.Settings == null)
            {
                throw new Exception("SettingsManager not initialized");
            }

            await Core.AssistedLivingManager.Cache.ClearAllData();
            await Core.AssistedLivingManager.Permissions.ClearPermissions();

            if (ClearSettings)
            {
                // Only the device Bluetooth address setting is cleared here; other settings stay
                // as they are.
                bool res = await Core.AssistedLivingManager.Settings.ClearSettings(new List<CoreSettingType>() { AssistedLivingSettingTypes.DeviceBluetoothAddress });
                if (!res)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.OperationFailed, "Failed clearing settings");
                }
                // Marking init as incomplete means the core has to initialize again before
                // initialized requests can run.
                Core.InitCompleted = false;
            }

            return new ClearSettingsResponse() { NeedRegistration = ClearSettings };
        }
    }
}
