/*
 * Finds nearby Bluetooth Classic devices and maps each one back to a stored BluetoothTag, using
 * the shared discovery flow of AbstractDiscoverObjectsRequest. ProcessRequest first checks that
 * the device supports Bluetooth Classic, then sets the inherited Discoverer and discoveryTimeout
 * before the base ProcessRequest runs, and finally reports the result to analytics.
 * FindMatchingObjectForDiscoveredProperties is the lookup override: it searches the model by MAC
 * address, or by serial number when no address is given.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedCore.Settings.Model;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using SharedCore.Logging;
using System.Collections.Generic;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Handle discovery of Bluetooth Tag's on the Blueooth Classic context
    /// </summary>
    public class DiscoverBluetoothTagsRequest : AbstractDiscoverObjectsRequest<BluetoothTag, DiscoverBluetoothTagsResponse>
    {
        private readonly string DEBUG_TAG = "DiscoverBluetoothTagsRequest";

        /// <summary>
        /// Only select these devices based on the Major Class of the Class of Devices
        /// If empty no filtering on Major Classes will be done
        /// </summary>
        readonly int[] MajorCoDs = { };

        public DiscoverBluetoothTagsRequest()
        {
        }

        protected override async Task<DiscoverBluetoothTagsResponse> ProcessRequest()
        {
            // Devices without Bluetooth Classic support fail with
            // DeviceDontSupportBluetoothTagTransport before any discovery starts.
            if (Core.NativeImplementations.IsBluetoothClassicSupported())
            {
                Logger.Debug(DEBUG_TAG, "Selecting Classic discovery");
                // Both of these inherited members must be set here, because base.ProcessRequest
                // runs after them; the timeout comes from the BluetoothClassicDiscoveryDuration
                // core setting.
                Discoverer = Core.DigitalKeyManager.DiscovererFactory.GetClassicDiscoverer(MajorCoDs);
                discoveryTimeout = Core.Settings.GetCoreSetting<TimeSpan>(DigitalKeySettingTypes.BluetoothClassicDiscoveryDuration);
            }
            else
            {
                throw new Exceptions.DigitalKeyException(Exceptions.DigitalKeyErrorCode.DeviceDontSupportBluetoothTagTransport);
            }
            Logger.Debug(DEBUG_TAG, "Time to discover Classic objects");
            var response = await base.ProcessRequest();

            // The event records the number of discovered objects and the runtime type name of the
            // chosen discoverer.
            Core.Analytics.TrackEvent("Discovery BluetoothTag", new Dictionary<string, string>
            {
                {"Found devices", response.DiscoveredObjects.Length.ToString()},
                {"DiscoveryTransport", Discoverer.GetType().Name}
            });

            return response;
        }

        protected override async Task<BluetoothTag> FindMatchingObjectForDiscoveredProperties(string name, string macAddress)
        {
            Logger.Debug(DEBUG_TAG, $"Attempting to find matching lock for discovered serial number: {name} macaddress: {macAddress}");

            BluetoothTag foundObj = null;

            // Prefer the MAC address, otherwise attempt to find by serial number
            if (!string.IsNullOrWhiteSpace(macAddress))
            {
                // Colons are removed before the lookup, so "AA:BB:CC:DD:EE:FF" is queried as
                // "AABBCCDDEEFF". When an address is present, the name is never tried, even if
                // this lookup returns null.
                foundObj = await Core.DigitalKeyManager.Model.GetBluetoothTagByDeviceAddress(macAddress.Replace(":", ""));
            }
            else if (!string.IsNullOrWhiteSpace(name))
            {
                foundObj = await Core.DigitalKeyManager.Model.GetBluetoothTagBySerialnumber(name);
            }

            // Null when both values are blank or no stored tag matches.
            return foundObj;
        }
    }
}
