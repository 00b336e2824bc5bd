/*
 * Specializes the assisted-living registration flow for this app's core API by logging and
 * reporting status around the base registration, then storing a freshly generated token on its
 * response. Its overrides wait for the core's timer to stop, wipe the database while keeping two
 * device settings, and rerun initialization against the same core.
 */
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Settings.Model;
using SharedResources.Resources;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Settings;
using TellaRen.Settings;

namespace TellaRen.Request
{
    public class ApplicationRegistrationRequest : AbstractAssistedLivingRegistrationRequest<RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = "LicenseActivationRequest";

        public ApplicationRegistrationRequest()
            : base(Xamarin.Forms.DependencyService.Get<SharedCore.ApplicationConfiguration.IApplicationConfiguration>())
        {
        }

        protected override async Task<ApplicationRegistrationResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, "License activation started...");
            UpdateStatus(SharedResource.Registrating);
            ApplicationRegistrationResponse response = await base.ProcessRequest();

            // The token is generated only after the base request finishes, and this assignment
            // overwrites any token the base response already held.
            response.Token = await SettingsHelpers.GenerateNewToken(Core.Settings);

            Logger.Info(DEBUG_TAG, "License activation finished!");

            return response;
        }

        protected override async Task WaitForTimer()
        {
            // Status is reported once, and only if the timer is ticking when this method is
            // entered.
            if (Core.TimerIsCurrentlyTicking)
            {
                UpdateStatus(SharedResource.TextBackgroundUpdateOngoing);
            }

            while (Core.TimerIsCurrentlyTicking)
            {
                // Polls every 100 ms with no timeout. If the timer never stops, this method never
                // returns.
                await Task.Delay(100);
            }
        }

        protected override async Task ResetDatabase()
        {
            // These two values are read before the database is destroyed and written back
            // afterwards, so they survive the reset.
            string preservedDeviceBluetoothAddress = Core.Settings.GetCoreSetting<string>((CoreSettingType)AssistedLivingSettingTypes.DeviceBluetoothAddress);
            SystemLockProtocols preservedSystemLockProtocol = Core.Settings.GetCoreSetting<SystemLockProtocols>((CoreSettingType)AssistedLivingSettingTypes.SystemLockProtocolType);

            await Core.BaseStorage.DestroyDatabase();

            await Core.Settings.UpdateCoreSetting<string>((CoreSettingType)AssistedLivingSettingTypes.DeviceBluetoothAddress, preservedDeviceBluetoothAddress);
            await Core.Settings.UpdateCoreSetting<SystemLockProtocols>((CoreSettingType)AssistedLivingSettingTypes.SystemLockProtocolType, preservedSystemLockProtocol);

            // Core values are reinitialized only after the preserved settings have been restored.
            await Core.InitCoreValues();
        }

        protected override Task ReInitializeApp()
        {
            InitRequest initRequest = new InitRequest();
            initRequest.SetExecutingCore(Core);
            initRequest.IsIntegration = Core.IsIntegratedMode;
            // Reuses the current core and copies its integration flag, so only the core is
            // initialized again.
            initRequest.CoreOnlyMode = true;
            return initRequest.Process();
        }
    }
}
