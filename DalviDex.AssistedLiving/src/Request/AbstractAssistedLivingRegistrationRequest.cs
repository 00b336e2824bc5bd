/*
 * Registers this device with the assisted living service and returns whether its device identifier
 * differs from the one stored before. ProcessRequest runs a fixed sequence. It picks the license
 * key, device name and phone number, then takes the system configuration from a scanned
 * registration code or the license server. It stores that configuration and checks the server
 * connection, then loads unregistered settings and registers with Care. Only after that does it
 * reset the database, persist the registration, reinitialize the app and download app settings.
 * Derived classes supply the timer wait, database reset and reinitialization steps, and any
 * failure before ResetDatabase throws, so that step only runs after a successful registration.
 */
using System;
using System.Threading.Tasks;
using SharedCore.ApplicationConfiguration;
using SharedCore.Exceptions;
using SharedCore.Identification;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Model.Mapper;
using SharedCore.Request;
using SharedCore.Server;
using SharedCore.Server.License;
using SharedCore.Server.License.Request;
using SharedCore.Server.License.Response;
using SharedCore.Settings;
using Xamarin.Forms;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.Request
{
    /// <summary>
    /// C is the core type whose Settings, AssistedLivingManager, ConnectionStatus and AppVersion
    /// members every step reaches through Core.
    /// </summary>
    public abstract class
        AbstractAssistedLivingRegistrationRequest<C> : AbstractCoreRequest<ApplicationRegistrationResponse, C>
        where
        C : class, IAssistedLivingSupportedCore
    {
        private const string DEBUG_TAG = "LicenseActivationRequest";
        private readonly LicenseServerConnector licenseServerConnector;
        private readonly IApplicationConfiguration applicationConfiguration;
        /// <summary>
        /// Not readonly because ProcessRequest swaps in DemoMode when the license key matches its
        /// trigger; every identifier call after that point, including the one whose result is
        /// stored as the identifier, then gets the demo values.
        /// </summary>
        private IUniqueDeviceIdentifier uniqueDeviceIdentifier;

        /// <summary>
        /// The value in effect at the end of ProcessRequest is the one persisted as the license key
        /// setting.
        /// </summary>
        public string LicenseKey { get; set; } = string.Empty;

        /// <summary>
        /// When true, ProcessRequest discards the license key, device name and phone number set by
        /// the caller and reloads them from configuration or stored settings; a stored license key
        /// is then required.
        /// </summary>
        public bool DoReactivationInstead { get; set; } = false;

        private string deviceName = string.Empty;

        public string DeviceName
        {
            // Truncation happens on read and is written back to the field, so a 35-character name
            // is read, sent and stored as its first 30 characters; the setter keeps the full value
            // until the next read.
            get => (deviceName = deviceName.Length <= 30 ? deviceName : deviceName.Substring(0, 30));
            set => deviceName = value;
        }

        public string PhoneNumber { get; set; } = string.Empty;

        /// <summary>
        /// Passed unchanged to the Care device registration call; nothing else reads it.
        /// </summary>
        public string PartnerDeviceId { get; set; } = string.Empty;

        protected AbstractAssistedLivingRegistrationRequest(IApplicationConfiguration applicationConfiguration)
        {
            this.licenseServerConnector = new LicenseServerConnector();
            this.applicationConfiguration = applicationConfiguration;
            // Resolved through the Xamarin.Forms dependency service, so the implementation comes
            // from whatever the platform project registered.
            this.uniqueDeviceIdentifier = DependencyService.Get<IUniqueDeviceIdentifier>();
        }

        /// <summary>
        /// When set, its license key, device name and phone number replace any values set earlier,
        /// including reactivation values, and its API key, backend URL and customer name are used
        /// instead of asking the license server.
        /// </summary>
        public ScanRegistrationQRCodeResponse RegistrationConfiguration { get; set; }

        protected abstract Task WaitForTimer();

        protected abstract Task ResetDatabase();

        protected abstract Task ReInitializeApp();

        protected override async Task<ApplicationRegistrationResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, "License activation started...");
            base.UpdateStatus(SharedResources.Resources.SharedResource.Registrating);
            await WaitForTimer();

            bool reinstateSuccess;

            if (DoReactivationInstead)
            {
                // Reactivation needs a license key already stored; a null or empty one throws
                // before any setting is changed.
                if (string.IsNullOrEmpty(
                    Core.Settings.GetCoreSetting<string>(SharedSettingTypes.LicenseKey)))
                {
                    throw new AssistedLivingException(AssistedLivingErrorCode.NoValidLicensekey);
                }

                // Check Configuration. IF Configured, Override with RuntimeConfiguration.
                string licenseConfigurationKey = applicationConfiguration.GetLicenseKeyConfiguration();
                // For each of the three values, a configuration value that is not blank wins over
                // the stored setting, and a whitespace-only configuration value counts as unset.
                if (!string.IsNullOrWhiteSpace(licenseConfigurationKey))
                {
                    LicenseKey = licenseConfigurationKey;
                }
                else
                {
                    LicenseKey = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.LicenseKey);
                }

                string deviceNameConfiguration = applicationConfiguration.GetDeviceNameConfiguration();
                if (!string.IsNullOrWhiteSpace(deviceNameConfiguration))
                {
                    DeviceName = deviceNameConfiguration;
                }
                else
                {
                    DeviceName = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.DeviceName);
                }

                string phoneNumberConfiguration = applicationConfiguration.GetDevicePhonenumberConfiguration();
                if (!string.IsNullOrWhiteSpace(phoneNumberConfiguration))
                {
                    PhoneNumber = phoneNumberConfiguration;
                }
                else
                {
                    PhoneNumber = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.PhoneNumber);
                }
            }

            // This runs after reactivation loading but before the RegistrationConfiguration
            // override, so only a key set by the caller or loaded here can select demo mode, not
            // one from a scanned code.
            if (LicenseKey == DemoMode.Trigger)
            {
                uniqueDeviceIdentifier = new DemoMode();
            }

            // Computed now because the current identifier is written over the stored one near the
            // end; the response carries nothing else.
            var response = new ApplicationRegistrationResponse
            {
                IdentifierChanged = Core.Settings.GetCoreSetting<string>(SharedSettingTypes
                        .Identifier) !=
                    uniqueDeviceIdentifier.GetUniqueDeviceIdentifier(),
            };

            JsonSystemConfigurationResponse
                systemConfigurationResponse;

            if (RegistrationConfiguration != null)
            {
                LicenseKey = RegistrationConfiguration.LicenseKey;
                DeviceName = RegistrationConfiguration.DeviceName;
                PhoneNumber = RegistrationConfiguration.DevicePhonenumber;

                systemConfigurationResponse = new JsonSystemConfigurationResponse
                {
                    APIKey = RegistrationConfiguration.AssistedLivingAPIKey,
                    WebServiceUrl = RegistrationConfiguration.AssistedLivingBackendURL,
                    CustomerName = RegistrationConfiguration.CustomerName,
                };
            }
            else
            {
                // The license server request is built from the license key, name and phone number
                // as they stand at this point.
                systemConfigurationResponse = await DownloadSystemConfiguration();
            }

            // Store result until next step in licenseactivation
            await Core.Settings.UpdateCoreSetting(
                AssistedLivingSettingTypes.ApiKey,
                systemConfigurationResponse.APIKey);
            await Core.Settings.UpdateCoreSetting(
                AssistedLivingSettingTypes.WebServiceURL,
                systemConfigurationResponse.WebServiceUrl);
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.CustomerName,
                systemConfigurationResponse.CustomerName);

            // Setup runs only after the three configuration values have been written to settings.
            Core.AssistedLivingManager.Server.Setup();

            ServerConnectionState apiStatus = await Core.ConnectionStatus.GetConnectionStatus<DalviDex.AssistedLiving.Server.ServerConnection>(true);

            // Any state other than Connected aborts the registration before anything is downloaded
            // from Care.
            if (apiStatus != ServerConnectionState.Connected)
            {
                Logger.Warn(DEBUG_TAG,
                    string.Format(
                        "NO connection with RenritoCare when performing licenseregistration, unable to continue." ));
                throw new SharedCoreException(SharedCoreErrorCode.UnknownLicenseServerError);
            }

            // False covers a thrown exception, a null response and a response without settings
            // alike.
            reinstateSuccess = await DownloadUnregistredSettings();

            if (!reinstateSuccess)
            {
                throw new SharedCoreException(SharedCoreErrorCode.UnableToRegisterAgainstCare);
            }

            // Reads the lock protocol and bluetooth address that DownloadUnregistredSettings has
            // just stored; only physical Android devices in Mixed mode are stopped, virtual
            // devices pass without an address.
            if (Device.RuntimePlatform.Equals("Android") &&
                Core.Settings.GetCoreSetting<SystemLockProtocols>(AssistedLivingSettingTypes.SystemLockProtocolType) == SystemLockProtocols.Mixed &&
                string.IsNullOrWhiteSpace(Core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress)) &&
                SharedCore.Device.SharedEssentials.GetDeviceInfo.DeviceType != Xamarin.Essentials.DeviceType.Virtual)
            {
                throw new AssistedLivingException(AssistedLivingErrorCode.MissingLocalBluetoothAddress);
            }

            // A null result means either an exception or no response, both already logged inside
            // CareRegistration.
            DeviceRegistration deviceRegistration = await CareRegistration();
            if (deviceRegistration == null)
            {
                Logger.Warn(DEBUG_TAG,
                    "License registration failed due to no response from Care");
                throw new SharedCoreException(SharedCoreErrorCode.UnableToRegisterAgainstCare);
            }

            Logger.Debug(DEBUG_TAG,
                "Reset database to clear information from a previous system");
            // Reached only when every earlier step succeeded, so a failed registration leaves the
            // existing database untouched.
            await ResetDatabase();

            // The Care response's EnableHMAC256 flag alone decides the data security mode stored
            // below.
            DataSecurity securityType = SetupDataSecurity(deviceRegistration.EnableHMAC256);

            // Store result for use in next step(inititalsync)
            await Core.Settings.UpdateCoreSetting(
                AssistedLivingSettingTypes.ApiKey,
                systemConfigurationResponse.APIKey);
            await Core.Settings.UpdateCoreSetting(
                AssistedLivingSettingTypes.WebServiceURL,
                systemConfigurationResponse.WebServiceUrl);
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.CustomerName,
                systemConfigurationResponse.CustomerName);
            await Core.Settings.UpdateCoreSetting(AssistedLivingSettingTypes
                                                                .DataSecurityType,
                                                            securityType);
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.AppToken,
                deviceRegistration.AppToken);
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.DeviceId,
                deviceRegistration.DeviceId);
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.LicenseKey,
                LicenseKey);
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.DeviceName,
                DeviceName);
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.PhoneNumber,
                PhoneNumber);
            // Stores the identifier in use now, which is the demo one if the trigger matched, so
            // the next run compares against it.
            await Core.Settings.UpdateCoreSetting(
                SharedSettingTypes.Identifier,
                uniqueDeviceIdentifier.GetUniqueDeviceIdentifier());

            // Reinitialization runs only after all registration results are stored, so it sees the
            // new values.
            await ReInitializeApp();

            // DownloadAppSettings catches its own exceptions, so a failure here is logged and the
            // response is still returned.
            await DownloadAppSettings();

            Logger.Info(DEBUG_TAG, "License activation finished!");
            return response;
        }

        /// <summary>
        /// True maps to HMAC256Enabled and false to Default; the chosen value is logged before it
        /// is returned.
        /// </summary>
        private DataSecurity SetupDataSecurity(bool enableDataEncryption)
        {
            DataSecurity securityType = DataSecurity.Default;

            if (enableDataEncryption)
            {
                securityType = DataSecurity.HMAC256Enabled;
            }

            Logger.Info(DEBUG_TAG,
                        string.Format(
                            "Data security identified: {0}",
                            securityType));
            return securityType;
        }

        /// <summary>
        /// All exceptions are caught and logged, so registration never fails because of this
        /// download.
        /// </summary>
        private async Task DownloadAppSettings()
        {
            try
            {
                Logger.Info(DEBUG_TAG,
                            "Downloading settings from server.");
                base.UpdateStatus(SharedResources.Resources.SharedResource
                                              .TextDownloadingSettingsFromCare);

                ServerConnectionState apiStatus = await Core.ConnectionStatus.GetConnectionStatus<Server.ServerConnection>(true);

                // When not connected the settings download is skipped with a warning instead of
                // throwing.
                if (apiStatus == ServerConnectionState.Connected)
                {
                    await Core.AssistedLivingManager.cacheManager
                             .DownloadAndStoreSettings();
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, "Unable to contact server, unable to download setting from server.");
                }

                Logger.Info(DEBUG_TAG,
                            "Download settings from server successfully.");
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG,
                             string.Format(
                                 "Failed getting settings from server due to: {0}",
                                 e), e);
            }
        }

        /// <summary>
        /// Returns true whenever Care returns settings, whether or not the bluetooth address
        /// changes; returns false for a null response, null settings or any exception.
        /// </summary>
        private async Task<bool> DownloadUnregistredSettings()
        {
            Logger.Info(DEBUG_TAG, string.Format("Loading UnregisteredSettings for Identifier: {0}", uniqueDeviceIdentifier.GetUniqueDeviceIdentifier()));
            try
            {
                // Read before the Care call so the device's own address is ready as a fallback
                // below.
                var deviceLocalAddress = uniqueDeviceIdentifier.GetSecondaryDeviceIdentifier();
                JSONUnregisteredSettingsResponse response = await Core.AssistedLivingManager.Server.GetUnregisteredSettings (uniqueDeviceIdentifier.GetUniqueDeviceIdentifier());

                if (response?.Settings != null)
                {
                    Logger.Info(DEBUG_TAG, string.Format("Care reporting LockProtocol is in mode: {0}", (SystemLockProtocols)response.Settings.UsedLockProtocols));

                    // Care reports the lock protocol as a number; it is cast to
                    // SystemLockProtocols and stored, and the Android bluetooth check and
                    // CareRegistration later read it back.
                    await Core.Settings.UpdateCoreSetting(
                        AssistedLivingSettingTypes.SystemLockProtocolType,
                        (SystemLockProtocols)response.Settings.UsedLockProtocols);

                    // A stored bluetooth address is never replaced here; Care's address only fills
                    // an empty or whitespace one.
                    if (!string.IsNullOrWhiteSpace(response.Settings.MobilePhone?.BluetoothAddress) && string.IsNullOrWhiteSpace(Core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress)))
                    {
                        Logger.Info(DEBUG_TAG, string.Format("Care return a bluetooth address for identifier {0}, replacing non-existing bluetooth address in settings with {1}",
                            uniqueDeviceIdentifier.GetUniqueDeviceIdentifier(),
                            response.Settings.MobilePhone.BluetoothAddress));
                        await Core.Settings.UpdateCoreSetting(
                            AssistedLivingSettingTypes.DeviceBluetoothAddress,
                            response.Settings.MobilePhone.BluetoothAddress);
                    }
                    else if (string.IsNullOrWhiteSpace(response.Settings.MobilePhone?.BluetoothAddress) && 
                        string.IsNullOrWhiteSpace(Core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress)) &&
                        !string.IsNullOrWhiteSpace(deviceLocalAddress))
                    {
                        Logger.Info(DEBUG_TAG, string.Format("Care didnt return a bluetooth address for identifier {0}, replacing non-existing bluetooth address in settings with {1} from device",
                            uniqueDeviceIdentifier.GetUniqueDeviceIdentifier(),
                            deviceLocalAddress));
                        await Core.Settings.UpdateCoreSetting(
                            AssistedLivingSettingTypes.DeviceBluetoothAddress,
                            deviceLocalAddress);
                    }
                    else
                    {
                        Logger.Info(DEBUG_TAG, string.Format("No update of bluetooth address for identifier {0}, due to current bluetooth address:{1}. Care reporting bluetooth address: {2}, Device reporting address: {3}",
                            uniqueDeviceIdentifier.GetUniqueDeviceIdentifier(),
                            Core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress),
                            response.Settings.MobilePhone?.BluetoothAddress,
                            deviceLocalAddress));
                    }

                    return true;
                }
            }
            catch (Exception e)
            {           
                Logger.Error(DEBUG_TAG, string.Format("Exception when downloading Unregistered Settings from Care. Exception: {0}", e), e);
            }

            return false;
        }

        /// <summary>
        /// The bluetooth address is read from stored settings, so it is whatever was stored before
        /// this registration; DownloadUnregistredSettings only runs later. The connector's result
        /// is returned unchanged.
        /// </summary>
        private async Task<JsonSystemConfigurationResponse> DownloadSystemConfiguration()
        {
            JsonSystemConfigurationRequest request =
                new JsonSystemConfigurationRequest
                {
                    LicenseKey = LicenseKey,
                    Name = DeviceName,
                    Phonenumber = PhoneNumber,
                    AppVersion = Core.AppVersion,
                    Identifier = uniqueDeviceIdentifier.GetUniqueDeviceIdentifier(),
                    BluetoothAddress = Core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress)
                };

            var coreResponse =
                await licenseServerConnector.GetSystemConfiguration(request);
            return coreResponse;
        }

        /// <summary>
        /// Returns null when the call throws or Care returns no response; exceptions are logged,
        /// not rethrown.
        /// </summary>
        private async Task<DeviceRegistration> CareRegistration()
        {
            DeviceRegistration deviceRegistration = null;

            try
            {
                string bluetoothAddress = string.Empty;
                // Only Mixed mode sends the stored bluetooth address; every other mode sends an
                // empty string.
                if (Core.Settings.GetCoreSetting<SystemLockProtocols>(AssistedLivingSettingTypes.SystemLockProtocolType) == SystemLockProtocols.Mixed)
                {
                    bluetoothAddress = Core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress);
                    Logger.Info(DEBUG_TAG,
                               string.Format("Care system in in LockProtocol mode: {0} using bluetooth address {1} in registration request.",
                                   Core.Settings.GetCoreSetting<SystemLockProtocols>(AssistedLivingSettingTypes.SystemLockProtocolType),
                                   bluetoothAddress));
                }
                else
                {
                    Logger.Info(DEBUG_TAG,
                            string.Format("Care system in in LockProtocol mode: {0} NOT sending bluetooth address in registration request",
                                Core.Settings.GetCoreSetting<SystemLockProtocols>(AssistedLivingSettingTypes.SystemLockProtocolType)));
                }

                    JSONDeviceRegistrationResponse response =
                    await Core.AssistedLivingManager.Server.RegisterDevice(
                        uniqueDeviceIdentifier.GetUniqueDeviceIdentifier(),
                        DeviceName,
                        PhoneNumber,
                        Core.AppVersion,
                        bluetoothAddress,
                        PartnerDeviceId
                    );
                if (response != null)
                {
                    // The Care JSON response is mapped to the DeviceRegistration model through the
                    // license object mapper.
                    deviceRegistration = ((ObjectMapper)new LicenseObjectMapper())
                            .MapToModel<JSONDeviceRegistrationResponse, DeviceRegistration
                                >(response, null);
                }
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG,
                    string.Format("Exception when registering device against Care. Exception: {0}", e), e);
            }

            return deviceRegistration;
        }
    }
}
