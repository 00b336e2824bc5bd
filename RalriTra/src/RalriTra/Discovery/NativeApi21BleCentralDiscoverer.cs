/*
 * Scans for Bluetooth Low Energy peripherals on API 21 and later, reporting each address once per
 * scan session. The abstract base owns the adapter, the scanning flag and an address list that
 * drops repeat results in OnDiscoveredDevice; subclasses supply the platform start and stop calls.
 * StartDiscovery starts a scan and waits on an AutoResetEvent until CancelDiscovery signals it or
 * the timeout elapses. The scan keeps running until CleanupDiscoverer stops it. The concrete class
 * runs a low-latency scan, optionally limited to one service UUID, and passes each result through
 * the base's duplicate filter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.OS;
using Android.Runtime;
using SharedCore.Discovery;
using SharedCore.Logging;
using Java.Util;

namespace RalriTra.Discovery
{
    public abstract class AbstractNativeBleCentralDiscoverer : AbstractDiscoverer
    {
        private const string DEBUG_TAG = "AbstractNativeBleCentralDiscoverer";

        protected readonly BluetoothAdapter BluetoothAdapter;
        /// <summary>
        /// Prevents a second platform StartScan while one is active.
        /// </summary>
        private bool IsScanning = false;

        public UUID? ServiceUUID { get; set; }

        /// <summary>
        /// Cleared when a scan starts and when it stops, so each session reports every device once
        /// again.
        /// </summary>
        private readonly List<string> DiscoveredAddresses;

        private readonly AutoResetEvent Discovering = new AutoResetEvent(false);

        protected AbstractNativeBleCentralDiscoverer() : base()
        {
            DiscoveredAddresses = new List<string>();

            if (BluetoothAdapter.DefaultAdapter == null)
            {
                throw new System.InvalidOperationException("BluetoothAdapter not found");
            }
            else
            {
                BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            }
        }

        protected override void OnDiscoveredDevice(DiscovererDiscoveredDeviceEventArgs data)
        {
            Logger.Debug(DEBUG_TAG, "Overridden OnDiscoveredDevice (name = " + data.Name + ", address = " + data.DeviceAddress + ", RSSI = " + data.RSSI + ")");
            // Example: two results for one address, with RSSI -60 and then -55, raise the event
            // only for the first.
            if (DiscoveredAddresses != null && !DiscoveredAddresses.Contains(data.DeviceAddress))
            {
                DiscoveredAddresses.Add(data.DeviceAddress);
                base.OnDiscoveredDevice(data);
            }
        }

        protected abstract void StartScanning(BluetoothAdapter adapter);

        protected abstract void StopScanning(BluetoothAdapter adapter);

        private void StartScanning()
        {
            Logger.Debug(DEBUG_TAG, "Start scan requestd!");

            if (IsScanning == false)
            {
                IsScanning = true;
                DiscoveredAddresses.Clear();
                Logger.Debug(DEBUG_TAG, "Kicking scan for peripherals!");
                StartScanning(BluetoothAdapter);
            }
        }

        private void StopScanning()
        {
            Logger.Debug(DEBUG_TAG, "Stop scan requested!");

            if (IsScanning == true)
            {
                IsScanning = false;
                StopScanning(BluetoothAdapter);
                DiscoveredAddresses.Clear();
            }
        }

        private async Task<bool> WaitForDiscovery(TimeSpan timespan)
        {
            Logger.Debug(DEBUG_TAG, "Waiting for discovery");
            StartScanning();

            // CancelDiscovery is the only caller of Set here, so the result is true only when
            // cancellation comes before the timeout. Otherwise it is false after the full timeout.
            var timedOut = await System.Threading.Tasks.Task.Run(() =>
            {
                Discovering.Reset();
                return Discovering.WaitOne(timespan) == false;
            });

            return !timedOut;
        }

        public override System.Threading.Tasks.Task<bool> StartDiscovery(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Discovering objects");
            return WaitForDiscovery(timeout);
        }

        public override async System.Threading.Tasks.Task<bool> CleanupDiscoverer()
        {
            Logger.Debug(DEBUG_TAG, "Cleaning up discoverer");

            await base.CleanupDiscoverer();

            // Stopping also clears the address list.
            StopScanning();

            return true;
        }

        public override void CancelDiscovery()
        {
            Logger.Debug(DEBUG_TAG, "Cancelling discoverer!");
            // Wakes the waiter only; the scan continues until CleanupDiscoverer.
            Discovering.Set();
        }
    }

    public class NativeApi21BleCentralDiscoverer : AbstractNativeBleCentralDiscoverer
    {
        private const string DEBUG_TAG = "NativeApi21BleCentralDiscoverer";

        private readonly BluetoothLeScanner? Scanner;
        private readonly ScanSettings Settings;


        private class RenritoScanCallback : ScanCallback
        {
            private readonly NativeApi21BleCentralDiscoverer discoverer;

            public RenritoScanCallback(NativeApi21BleCentralDiscoverer discoverer) : base()
            {
                this.discoverer = discoverer;
            }

            public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType,
                                              ScanResult? result)
            {
                // Results without a device carry no address and are skipped.
                if (result != null &&
                    result.Device != null)
                {
                    Logger.Debug(DEBUG_TAG, $"Scan result Address: {result.Device.Address} Name:{result.Device.Name}");
                    discoverer.OnDiscoveredDevice(new DiscovererDiscoveredDeviceEventArgs
                    {
                        DeviceAddress = result.Device.Address ?? string.Empty,
                        Name = result.Device.Name ?? string.Empty,
                        RSSI = result.Rssi
                    });
                }
            }

            /// <summary>
            /// Batch results are only logged and never reported as discoveries.
            /// </summary>
            public override void OnBatchScanResults(IList<ScanResult?>? results)
            {
                Logger.Debug(DEBUG_TAG, $"Batch scan result");
            }

            /// <summary>
            /// A failure is only logged and does not wake the waiter, so StartDiscovery then lasts
            /// its full timeout.
            /// </summary>
            public override void OnScanFailed([GeneratedEnum] ScanFailure errorCode)
            {
                Logger.Debug(DEBUG_TAG, $"Scan failed: {errorCode.ToString()}");
            }
        }

        private readonly RenritoScanCallback ScanCallback;

        internal NativeApi21BleCentralDiscoverer() : base()
        {
            Logger.Debug(DEBUG_TAG, "Setting up adapter");
            // BluetoothLeScanner is null, for example, when Bluetooth is turned off, and the
            // discoverer cannot be built then.
            if (BluetoothAdapter.BluetoothLeScanner == null)
            {
                throw new System.InvalidOperationException("BluetoothLeScanner not found");
            }
            else
            {
                Scanner = BluetoothAdapter.BluetoothLeScanner;
            }

            Settings = new ScanSettings.Builder()!.SetScanMode(Android.Bluetooth.LE.ScanMode.LowLatency)!.Build()!;

            // One callback instance is kept because Android identifies the scan to stop by the
            // callback object passed to StartScan.
            ScanCallback = new RenritoScanCallback(discoverer: this);
        }

        protected override void StartScanning(BluetoothAdapter adapter)
        {
            Logger.Debug(DEBUG_TAG, "Start scan");
            // An empty filter list means no filtering, so every advertising device is reported.
            var filters = new List<ScanFilter>();
            if (ServiceUUID != null)
            {
                // ServiceUUID is read when the scan starts, so it must be set before
                // StartDiscovery to take effect.
                filters.Add(new ScanFilter.Builder()!.SetServiceUuid(new ParcelUuid(ServiceUUID))!.Build()!);
            }

            Scanner.StartScan(filters, Settings, ScanCallback);
        }

        protected override void StopScanning(BluetoothAdapter adapter)
        {
            Logger.Debug(DEBUG_TAG, "Stop scan");
            Scanner.StopScan(ScanCallback);
        }
    }
}
