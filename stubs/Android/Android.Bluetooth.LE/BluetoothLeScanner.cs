// Stands in for the Android API (Mono.Android): the BLE scanner (Android.Bluetooth.LE
// .BluetoothLeScanner, ScanCallback, ScanResult, ScanRecord, ScanSettings, ScanFilter). While a
// scan runs, each simulated device that matches a filter (one of its service UUIDs is the filter's;
// no filter matches every device) is reported at every advertising interval, with its RSSI and its
// advertisement (flags, service UUIDs, name), on a pool thread as on Android.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Stubs.Android.Devices;

namespace Android.Bluetooth.LE
{
    public enum ScanMode
    {
        LowLatency = 2
    }

    public enum ScanCallbackType
    {
        AllMatches = 1
    }

    public enum ScanFailure
    {
        AlreadyStarted = 1
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
        }

        public virtual void OnBatchScanResults(IList<ScanResult> results)
        {
        }

        public virtual void OnScanFailed(ScanFailure errorCode)
        {
        }
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, int rssi, ScanRecord scanRecord)
        {
            Device = device;
            Rssi = rssi;
            ScanRecord = scanRecord;
        }

        public BluetoothDevice Device { get; }

        public int Rssi { get; }

        public ScanRecord ScanRecord { get; }
    }

    public sealed class ScanRecord : Java.Lang.Object
    {
        readonly byte[] bytes;

        internal ScanRecord(SimulatedDevice device)
        {
            // Advertising data structures: flags (LE general discoverable, no BR/EDR), the complete
            // list of 128-bit service UUIDs (little endian), the complete local name.
            var record = new List<byte> { 2, 0x01, 0x06 };
            if (device.ServiceUuids.Count > 0)
            {
                var uuids = device.ServiceUuids.SelectMany(uuid => BigEndian(uuid).Reverse()).ToArray();
                record.Add((byte)(uuids.Length + 1));
                record.Add(0x07);
                record.AddRange(uuids);
            }
            if (!string.IsNullOrEmpty(device.Name))
            {
                var name = Encoding.UTF8.GetBytes(device.Name);
                record.Add((byte)(name.Length + 1));
                record.Add(0x09);
                record.AddRange(name);
            }
            bytes = record.ToArray();
        }

        public byte[] GetBytes()
        {
            return bytes.ToArray();
        }

        static byte[] BigEndian(Guid uuid)
        {
            var hex = uuid.ToString("N");
            return Enumerable.Range(0, 16).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }

    public sealed class ScanSettings : Java.Lang.Object
    {
        ScanSettings(ScanMode scanMode)
        {
            Mode = scanMode;
        }

        internal ScanMode Mode { get; }

        public sealed class Builder : Java.Lang.Object
        {
            ScanMode scanMode;

            public Builder SetScanMode(ScanMode scanMode)
            {
                this.scanMode = scanMode;
                return this;
            }

            public ScanSettings Build()
            {
                return new ScanSettings(scanMode);
            }
        }
    }

    public sealed class ScanFilter : Java.Lang.Object
    {
        ScanFilter(ParcelUuid serviceUuid)
        {
            ServiceUuid = serviceUuid;
        }

        internal ParcelUuid ServiceUuid { get; }

        internal bool Matches(SimulatedDevice device)
        {
            return ServiceUuid == null || device.ServiceUuids.Contains(ServiceUuid.Uuid.ToGuid());
        }

        public sealed class Builder : Java.Lang.Object
        {
            ParcelUuid serviceUuid;

            public Builder SetServiceUuid(ParcelUuid serviceUuid)
            {
                this.serviceUuid = serviceUuid;
                return this;
            }

            public ScanFilter Build()
            {
                return new ScanFilter(serviceUuid);
            }
        }
    }

    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        const int AdvertisingIntervalMilliseconds = 250;

        readonly Dictionary<ScanCallback, CancellationTokenSource> scans = new Dictionary<ScanCallback, CancellationTokenSource>();

        internal BluetoothLeScanner()
        {
        }

        /// <summary>
        /// The settings argument is never read, so every scan mode reports each matching device
        /// every 250 ms. On Android the mode sets how often and how long the radio listens. Starts
        /// are not limited here either, while Android quietly gives no results to an app that
        /// starts scans too often in a short time.
        /// </summary>
        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            var scan = new CancellationTokenSource();
            lock (scans)
            {
                if (scans.ContainsKey(callback))
                {
                    Task.Run(() => callback.OnScanFailed(ScanFailure.AlreadyStarted));
                    return;
                }
                scans[callback] = scan;
            }

            var filterList = filters?.ToList() ?? new List<ScanFilter>();
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        await Task.Delay(AdvertisingIntervalMilliseconds, scan.Token);

                        SimulatedDevice[] devices;
                        lock (SimulatedDevices.All)
                        {
                            devices = SimulatedDevices.All.ToArray();
                        }
                        foreach (var device in devices.Where(device => filterList.Count == 0 || filterList.Any(filter => filter.Matches(device))))
                        {
                            scan.Token.ThrowIfCancellationRequested();
                            try
                            {
                                callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(new BluetoothDevice(device.Address), device.Rssi, new ScanRecord(device)));
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine($"Unhandled exception in a scan callback: {ex}", nameof(BluetoothLeScanner));
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
        }

        public void StopScan(ScanCallback callback)
        {
            CancellationTokenSource scan;
            lock (scans)
            {
                if (!scans.Remove(callback, out scan))
                {
                    return;
                }
            }
            scan.Cancel();
        }
    }
}
