// Stands in for the Android API (Mono.Android): the BLE advertiser (Android.Bluetooth.LE
// .BluetoothLeAdvertiser, AdvertiseCallback, AdvertiseSettings, AdvertiseData). It starts an
// advertisement that fits a legacy advertising packet (31 bytes) and tells the callback, on a pool
// thread; the simulated devices in range then see its service UUIDs
// (SimulatedDevice.PhoneAdvertising).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Stubs.Android.Devices;

namespace Android.Bluetooth.LE
{
    public enum AdvertiseMode
    {
        LowLatency = 2
    }

    public enum AdvertiseFailure
    {
        DataTooLarge = 1,
        AlreadyStarted = 3
    }

    public abstract class AdvertiseCallback : Java.Lang.Object
    {
        public virtual void OnStartFailure(AdvertiseFailure errorCode)
        {
        }

        public virtual void OnStartSuccess(AdvertiseSettings settingsInEffect)
        {
        }
    }

    public sealed class AdvertiseSettings : Java.Lang.Object
    {
        AdvertiseSettings(AdvertiseMode mode, int timeout)
        {
            Mode = mode;
            Timeout = timeout;
        }

        internal AdvertiseMode Mode { get; }

        internal int Timeout { get; }

        public sealed class Builder : Java.Lang.Object
        {
            AdvertiseMode mode;
            int timeout;

            public Builder SetAdvertiseMode(AdvertiseMode advertiseMode)
            {
                mode = advertiseMode;
                return this;
            }

            public Builder SetTimeout(int timeoutMillis)
            {
                timeout = timeoutMillis;
                return this;
            }

            public AdvertiseSettings Build()
            {
                return new AdvertiseSettings(mode, timeout);
            }
        }
    }

    public sealed class AdvertiseData : Java.Lang.Object
    {
        AdvertiseData(bool includeDeviceName, bool includeTxPowerLevel, List<ParcelUuid> serviceUuids, Dictionary<int, byte[]> manufacturerData)
        {
            IncludeDeviceName = includeDeviceName;
            IncludeTxPowerLevel = includeTxPowerLevel;
            ServiceUuids = serviceUuids;
            ManufacturerData = manufacturerData;
        }

        internal bool IncludeDeviceName { get; }

        internal bool IncludeTxPowerLevel { get; }

        internal List<ParcelUuid> ServiceUuids { get; }

        internal Dictionary<int, byte[]> ManufacturerData { get; }

        /// <summary>
        /// The bytes the advertisement takes, with the flags the system adds.
        /// </summary>
        internal int Size
        {
            get
            {
                var size = 3;
                if (ServiceUuids.Count > 0)
                {
                    // Every service UUID counts as 128-bit here, while Android counts 16-bit and
                    // 32-bit UUIDs at 2 and 4 bytes. Two UUIDs give 3 + 2 + 32 = 37 bytes, which
                    // is over the 31.
                    size += 2 + 16 * ServiceUuids.Count;
                }
                size += ManufacturerData.Values.Sum(data => 4 + data.Length);
                if (IncludeTxPowerLevel)
                {
                    size += 3;
                }
                if (IncludeDeviceName)
                {
                    // The name counted is the package name; Android counts the Bluetooth adapter's
                    // name.
                    size += 2 + Encoding.UTF8.GetByteCount(global::Stubs.Android.Phone.PackageName);
                }
                return size;
            }
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<ParcelUuid> serviceUuids = new List<ParcelUuid>();
            readonly Dictionary<int, byte[]> manufacturerData = new Dictionary<int, byte[]>();
            bool includeDeviceName;
            bool includeTxPowerLevel;

            public Builder SetIncludeDeviceName(bool includeDeviceName)
            {
                this.includeDeviceName = includeDeviceName;
                return this;
            }

            public Builder SetIncludeTxPowerLevel(bool includeTxPowerLevel)
            {
                this.includeTxPowerLevel = includeTxPowerLevel;
                return this;
            }

            public Builder AddServiceUuid(ParcelUuid serviceUuid)
            {
                serviceUuids.Add(serviceUuid);
                return this;
            }

            public Builder AddManufacturerData(int manufacturerId, byte[] manufacturerSpecificData)
            {
                manufacturerData[manufacturerId] = manufacturerSpecificData.ToArray();
                return this;
            }

            public AdvertiseData Build()
            {
                return new AdvertiseData(includeDeviceName, includeTxPowerLevel, serviceUuids.ToList(), new Dictionary<int, byte[]>(manufacturerData));
            }
        }
    }

    public sealed class BluetoothLeAdvertiser : Java.Lang.Object
    {
        const int LegacyAdvertisingDataSize = 31;

        readonly Dictionary<AdvertiseCallback, AdvertiseData> advertising = new Dictionary<AdvertiseCallback, AdvertiseData>();

        internal BluetoothLeAdvertiser()
        {
        }

        public void StartAdvertising(AdvertiseSettings settings, AdvertiseData advertiseData, AdvertiseCallback callback)
        {
            lock (advertising)
            {
                if (advertising.ContainsKey(callback))
                {
                    Task.Run(() => callback.OnStartFailure(AdvertiseFailure.AlreadyStarted));
                    return;
                }
                if (advertiseData.Size > LegacyAdvertisingDataSize)
                {
                    Task.Run(() => callback.OnStartFailure(AdvertiseFailure.DataTooLarge));
                    return;
                }
                // The settings' timeout and mode are not applied: the advertisement lasts until
                // StopAdvertising, whereas Android ends it once the timeout passes.
                advertising[callback] = advertiseData;
            }
            Task.Run(() =>
            {
                callback.OnStartSuccess(settings);
                SimulatedDevice[] devices;
                lock (SimulatedDevices.All)
                {
                    devices = SimulatedDevices.All.ToArray();
                }
                foreach (var device in devices)
                {
                    device.PhoneAdvertising(advertiseData.ServiceUuids.Select(uuid => uuid.Uuid.ToGuid()).ToList());
                }
            });
        }

        public void StopAdvertising(AdvertiseCallback callback)
        {
            lock (advertising)
            {
                advertising.Remove(callback);
            }
        }
    }
}
