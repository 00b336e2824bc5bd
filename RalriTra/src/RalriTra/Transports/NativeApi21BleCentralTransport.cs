/*
 * Adapts the Android API 21 LE scanner to the abstract central transport. SetupAdapter caches the
 * adapter's scanner, a low-latency settings object and a single callback instance, which
 * StartScanning and StopScanning then reuse. Scan results flow through the nested callback into
 * the transport's OnDiscoveredDevice as device, RSSI and raw advertisement bytes. Bonding and GATT
 * connection are delegated to the device, with GATT pinned to the LE transport. If SetupAdapter
 * has not run, Scanner is null and both scan methods only log a warning.
 */
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Runtime;
using SharedCore.Helpers;
using SharedCore.Logging;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Debug = System.Diagnostics.Debug;

namespace RalriTra.Transports
{
    [Android.Annotation.TargetApi(Value = (int)Android.OS.BuildVersionCodes.Lollipop)]
    public class NativeApi21BleCentralTransport : AbstractNativeBleCentralTransport
    {
        const string DEBUG_TAG = nameof(NativeApi21BleCentralTransport);

        private BluetoothLeScanner Scanner;
        private ScanSettings Settings;
        /// <summary>
        /// Kept as one instance because StopScan identifies the scan by the same callback object
        /// that was passed to StartScan, so a fresh instance would not stop it.
        /// </summary>
        private RenritoScanCallback ScanCallback;

        protected override void SetupAdapter(BluetoothAdapter adapter)
        {
            Logger.Debug(DEBUG_TAG, "Setup adapter");

            Scanner = adapter.BluetoothLeScanner;

            ScanSettings.Builder scanSettingsBuilder = new ScanSettings.Builder();
            scanSettingsBuilder.SetScanMode(Android.Bluetooth.LE.ScanMode.LowLatency);
            Settings = scanSettingsBuilder.Build();

            ScanCallback = new RenritoScanCallback(this);
        }

        protected override void StartScanning(BluetoothAdapter adapter)
        {
            Logger.Debug(DEBUG_TAG, "Start scan");

            List<ScanFilter> scanFilters = new List<ScanFilter>();

            // With no service UUID the filter list stays empty, so the scan reports every
            // advertising device rather than only those offering the service.
            if (ServiceUUID != null)
            {
                ScanFilter.Builder filterBuilder = new ScanFilter.Builder();
                filterBuilder.SetServiceUuid(new Android.OS.ParcelUuid(ServiceUUID));
                ScanFilter serviceFilter = filterBuilder.Build();

                if (serviceFilter != null)
                {
                    scanFilters.Add(serviceFilter);
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, "Filter are null, using no filter...");
                }
            }

            if (Settings == null)
            {
                Logger.Warn(DEBUG_TAG, $"Settings are null, defaulting...");
            }

            if (Scanner == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to start scanning due to no scanner.");
                return;
            }

            Scanner.StartScan(scanFilters, Settings, ScanCallback);
        }

        protected override void StopScanning(BluetoothAdapter adapter)
        {
            Logger.Debug(DEBUG_TAG, "Stop scan");

            if (Scanner == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to stop scanning due to no scanner.");
                return;
            }

            Scanner.StopScan(ScanCallback);
        }

        protected override bool CreateBond(BluetoothDevice device)
        {
            Logger.Debug(DEBUG_TAG, "Creating bond...");

            // True only means bonding was started; the outcome arrives later, and false means the
            // request could not be started.
            return device.CreateBond();
        }

        protected override BluetoothGatt ConnectGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Logger.Debug(DEBUG_TAG, "Connecting GATT via explicit LE transport");

            // autoConnect is false, so this is a direct connection attempt, and the explicit LE
            // transport keeps dual-mode devices from being connected over classic Bluetooth.
            return device.ConnectGatt(Android.App.Application.Context, false, callback, BluetoothTransports.Le);
        }

        private class RenritoScanCallback : ScanCallback
        {
            private readonly NativeApi21BleCentralTransport Transport;

            public RenritoScanCallback(NativeApi21BleCentralTransport transport)
                : base()
            {
                Transport = transport;
            }


            public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
            {
                Logger.Debug(DEBUG_TAG, "Scan result");

                if (result == null)
                {
                    Logger.Warn(DEBUG_TAG, $"No result received!");
                    return;
                }

                if (result.Device == null)
                {
                    Logger.Warn(DEBUG_TAG, $"No device found from a scan result, ignoring...");
                    return;
                }

                // A missing scan record becomes an empty array, so OnDiscoveredDevice never gets
                // null bytes; its task is handed to ForgetOrThrow with this method's name instead
                // of being awaited, since this callback returns void.
                Transport.OnDiscoveredDevice(result.Device, result.Rssi, result.ScanRecord?.GetBytes() ?? new byte[]{ }).ForgetOrThrow(nameof(OnScanResult));
            }

            /// <summary>
            /// Batched results are only logged and never forwarded to the transport.
            /// </summary>
            public override void OnBatchScanResults(IList<ScanResult> results)
            {
                Logger.Debug(DEBUG_TAG, "Batch scan result");
            }

            /// <summary>
            /// A failure is only logged; the transport is not told and no retry is made.
            /// </summary>
            public override void OnScanFailed(ScanFailure errorCode)
            {
                Logger.Warn(DEBUG_TAG, $"Scan failed, ErrorCode: {errorCode}");
            }
        }
    }
}
