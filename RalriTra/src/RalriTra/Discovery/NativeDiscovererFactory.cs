/*
 * Builds one BLE and one Classic discoverer at construction and hands out those same instances,
 * reconfigured on each request. Construction throws below API 21, and also when the discoverer
 * constructors find no adapter or LE scanner. Because the instances are shared, a later Get call
 * changes the settings for anyone still holding an earlier result.
 */
using System;
using Android.Bluetooth;
using Android.OS;
using SharedCore.Discovery;
using SharedCore.Logging;

namespace RalriTra.Discovery
{
    public class NativeDiscovererFactory : IDiscovererFactory
    {
        private readonly AbstractNativeBleCentralDiscoverer bleCentralDiscoverer;
        private readonly ClassicDiscoverer classicDiscoverer;

        public NativeDiscovererFactory()
        {
            var sdkVersion = (int)Build.VERSION.SdkInt;
            Logger.Debug("NativeTransportFactory", $"Creating Android-native object discoverer factory (detected API: {sdkVersion})");

            if (sdkVersion >= (int)BuildVersionCodes.Lollipop)
            {
                this.bleCentralDiscoverer = new NativeApi21BleCentralDiscoverer();
            }
            else
            {
                throw new NotSupportedException("Api level under 21 is not supported!");
            }

            this.classicDiscoverer = new ClassicDiscoverer();
        }

        public AbstractDiscoverer GetClassicDiscoverer(int[] filterMajorCoDs, DiscovererFilterBehaviour filterBehaviour = DiscovererFilterBehaviour.AcceptAtLeastOneFilter)
        {
            // Cleared first so filters from an earlier request do not accumulate; an empty array
            // leaves the list empty, which means accept all.
            this.classicDiscoverer.FilterMajorCoDs.Clear();
            if (filterMajorCoDs.Length > 0)
            {
                for (int i = 0; i < filterMajorCoDs.Length; i++)
                {
                    // Each integer is cast to MajorDeviceClass without checking it against the
                    // defined values.
                    this.classicDiscoverer.FilterMajorCoDs.Add((MajorDeviceClass)filterMajorCoDs[i]);
                }
            }

            this.classicDiscoverer.FilterBehaviour = filterBehaviour;

            return classicDiscoverer;
        }

        public AbstractDiscoverer GetBleDiscoverer(string[] serviceUuids)
        {
            if (serviceUuids.Length > 0)
            {
                // Only the first UUID is used; a malformed string makes UUID.FromString throw.
                bleCentralDiscoverer.ServiceUUID = Java.Util.UUID.FromString(serviceUuids[0]);
            }
            else
            {
                bleCentralDiscoverer.ServiceUUID = null;
            }

            return bleCentralDiscoverer;
        }
    }
}
