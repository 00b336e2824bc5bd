/*
 * Discovers nearby locks by picking a Bluetooth transport and scan timeout, running the scan
 * through the base discovery request, then logging an analytics event with the number found.
 * Classic discovery is chosen only when the platform supports it and the lock protocol setting is
 * AccessV2; otherwise BLE is used if supported, and if neither applies the request throws.
 * Discoverer and discoveryTimeout are assigned here before base.ProcessRequest is awaited. Each
 * discovered name and address is matched to a Lock by serial number first, then by normalized
 * device address.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Settings.Model;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class DiscoverLocksRequest : AbstractDiscoverObjectsRequest<Lock,DiscoverLocksResponse>
    {
        private readonly string DEBUG_TAG = "DiscoverLocksRequest";
        /// <summary>
        /// Single service UUID handed to the BLE discoverer.
        /// </summary>
        private readonly string[] ServiceUUIDs = new string[1]{"0877ABA4-806F-4067-98D5-07419D2CF010"};
        /// <summary>
        /// Class-of-device values handed to the classic discoverer.
        /// </summary>
        private readonly int[] MajorCoDs = new int[2]{7936,0};

        public DiscoverLocksRequest() : base() { }

        protected override async Task<DiscoverLocksResponse> ProcessRequest() {
            Logger.Debug(DEBUG_TAG,"Time to discover Lock objects!");
            
            // Both checks must hold; a classic-capable device with another protocol setting falls
            // through to BLE.
            if (Core.NativeImplementations.IsBluetoothClassicSupported() && Core.Settings.GetCoreSetting<SystemLockProtocols>(AssistedLivingSettingTypes.SystemLockProtocolType) == SystemLockProtocols.AccessV2) {
                Logger.Debug(DEBUG_TAG,"Selecting Classic discovery");

                Discoverer = Core.DigitalKeyManager.DiscovererFactory.GetClassicDiscoverer(MajorCoDs);
                discoveryTimeout = Core.Settings.GetCoreSetting<TimeSpan>(Settings.DigitalKeySettingTypes.BluetoothClassicDiscoveryDuration);
            } else if (Core.NativeImplementations.IsBluetoothLESupported()) {
                Logger.Debug(DEBUG_TAG,"Selecting BLE discovery");
                Discoverer = Core.DigitalKeyManager.DiscovererFactory.GetBleDiscoverer(ServiceUUIDs);
                discoveryTimeout = Core.Settings.GetCoreSetting<TimeSpan>(Settings.DigitalKeySettingTypes.BluetoothLowEnergyDiscoveryDuration);
            } else {
                // Reached when classic is not selected and BLE is unsupported.
                throw new DigitalKeyException(DigitalKeyErrorCode.Unknown,"Unable to determin discovery bluetooth.");
            }

            var result = await base.ProcessRequest();

            // The Discoverer's runtime type name records which transport produced the count.
            Core.Analytics.TrackEvent("Discovery Locks",new Dictionary<string,string>() {
                {"Found devices",result.DiscoveredObjects.Length.ToString()},
                {"DiscoveryTransport", Discoverer.GetType().Name}
            });

            return result;
        }

        protected override async Task<Lock> FindMatchingObjectForDiscoveredProperties(string name, string macAddress)
        {
            Logger.Debug(DEBUG_TAG, $"Attempting to find matching lock for discovered serial number: {name} macaddress: {macAddress}");

            var matchingObject = await Core.DigitalKeyManager.Model.GetLockBySerialnumber(name);
            // Address fallback runs only when the serial lookup found nothing and an address was
            // actually reported.
            if (matchingObject == null && !string.IsNullOrWhiteSpace(macAddress)) {
                Logger.Debug(DEBUG_TAG, $"Unable to find matching lock by serialnumber ({name}), fallback on mac address: {macAddress}");
                // Colons are stripped and letters uppercased, so "aa:bb:cc:11:22:33" is looked up
                // as "AABBCC112233".
                matchingObject = await Core.DigitalKeyManager.Model.GetLockByDeviceAddress(macAddress.Replace(":","").ToUpper());
            }

            // Null when neither lookup matched.
            return matchingObject;
        }
    }
}
