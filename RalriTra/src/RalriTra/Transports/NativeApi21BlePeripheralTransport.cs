/*
 * Advertises a BLE service through Android's API 21 LE advertiser for the abstract peripheral
 * transport, which supplies the adapter, ServiceUUID, ManufacturerId and ManufacturerData.
 * Settings and a single callback instance are built once in the constructor and reused by every
 * start and stop. The nested callback only logs the outcome and passes it on to the base class.
 */
using Android.Bluetooth.LE;
using Android.OS;
using SharedCore.Helpers;
using SharedCore.Logging;


namespace RalriTra.Transports
{
    [Android.Annotation.TargetApi(Value = (int)BuildVersionCodes.Lollipop)]
    public class NativeApi21BlePeripheralTransport : AbstractNativeBlePeripheralTransport
    {
        private const string DEBUG_TAG = nameof(NativeApi21BlePeripheralTransport);

        private readonly AdvertiseSettings Settings;
        private readonly RenritoAdvertiseCallback AdvertiseCallback;

        // Ensure only RalriTra can create this implementation
        // Native dependencyService needs to be a concrete Android implementation aswell, because of this "constraint"
        internal NativeApi21BlePeripheralTransport()
        {
            Logger.Debug(DEBUG_TAG, "Setting up adapter");

            AdvertiseSettings.Builder builder = new AdvertiseSettings.Builder();
            builder.SetAdvertiseMode(AdvertiseMode.LowLatency);
            // A timeout of zero keeps advertising running until StopAdvertising is called;
            // LowLatency selects the most frequent advertising interval, trading power for faster
            // discovery by scanners.
            builder.SetTimeout(0);

            Settings = builder.Build();

            AdvertiseCallback = new RenritoAdvertiseCallback();
        }

        protected override void StartAdvertising(Android.Bluetooth.BluetoothAdapter adapter)
        {
            Logger.Debug(DEBUG_TAG, "Start adv");

            AdvertiseData.Builder builder = new AdvertiseData.Builder();
            // Leaving out the device name and TX power keeps room in the small legacy advertising
            // payload for the service UUID and manufacturer data.
            builder.SetIncludeDeviceName(false);
            builder.SetIncludeTxPowerLevel(false);
            builder.AddServiceUuid(new ParcelUuid(ServiceUUID));

            if (Settings == null)
            {
                Logger.Warn(DEBUG_TAG, "Settings are null, defaulting...");
            }

            // Only append Manufacturer data to the adv if data is provided
            if (ManufacturerData.Length > 0)
            {
                Logger.Debug(DEBUG_TAG, "Adding Manufacturing data using Company ID: " + ManufacturerId.ToString());
                builder.AddManufacturerData(ManufacturerId, ManufacturerData);
            }

            // Create adv. data
            AdvertiseData data = builder.Build();

            // Start adv using Api21
            var advertiser = adapter.BluetoothLeAdvertiser;

            // BluetoothLeAdvertiser is null when Bluetooth is off or the hardware cannot
            // advertise, so in that case nothing is started and only a warning is logged.
            if (advertiser != null)
            {
                advertiser.StartAdvertising(Settings, data, AdvertiseCallback);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Unable to start advertising due to no advertiser.");
            }
        }

        protected override void StopAdvertising(Android.Bluetooth.BluetoothAdapter adapter)
        {
            Logger.Debug(DEBUG_TAG, "Stop scan");
            var advertiser = adapter.BluetoothLeAdvertiser;
            if (advertiser != null)
            {
                // Android identifies an advertising session by its callback object, so stopping
                // must pass the same instance that StartAdvertising used, which is why it is kept
                // in a readonly field.
                advertiser.StopAdvertising(AdvertiseCallback);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Unable to start advertising due to no advertiser.");
            }
        }

        private class RenritoAdvertiseCallback : AdvertiseCallback
        {
            public RenritoAdvertiseCallback() : base()
            {
            }

            public override void OnStartFailure(AdvertiseFailure errorCode)
            {
                Logger.Warn(DEBUG_TAG, $"Start failed. Reason {errorCode}");
                base.OnStartFailure(errorCode);
            }

            public override void OnStartSuccess(AdvertiseSettings settingsInEffect)
            {
                Logger.Debug(DEBUG_TAG, "Start success");
                base.OnStartSuccess(settingsInEffect);
            }
        }
    }
}
