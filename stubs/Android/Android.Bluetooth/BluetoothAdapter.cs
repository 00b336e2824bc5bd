// Stands in for the Android API (Mono.Android): Android.Bluetooth.BluetoothAdapter, the phone's
// Bluetooth. It has no radio: what it finds and reaches are the simulated devices of
// Stubs.Android.Devices.SimulatedDevices. Classic discovery reports each of them (ActionFound with
// the device and its RSSI), then ActionDiscoveryFinished, as broadcasts.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth.LE;
using Android.Content;
using Application = Android.App.Application;
using Stubs.Android.Devices;

namespace Android.Bluetooth
{
    public enum ScanMode
    {
        None = 20,
        Connectable = 21,
        ConnectableDiscoverable = 23
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestDiscoverable = "android.bluetooth.adapter.action.REQUEST_DISCOVERABLE";
        public const string ExtraDiscoverableDuration = "android.bluetooth.adapter.extra.DISCOVERABLE_DURATION";

        // An inquiry reports the devices in range one after another and ends after a while.
        const int FoundDeviceMilliseconds = 300;
        const int InquiryMilliseconds = 5000;

        static readonly BluetoothAdapter adapter = new BluetoothAdapter();
        static readonly Regex addressPattern = new Regex("^([0-9A-F]{2}:){5}[0-9A-F]{2}$");

        readonly BluetoothLeScanner scanner = new BluetoothLeScanner();
        readonly BluetoothLeAdvertiser advertiser = new BluetoothLeAdvertiser();
        CancellationTokenSource discovery;
        DateTime discoverableUntil = DateTime.MinValue;

        BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter => adapter;

        public bool IsEnabled => global::Stubs.Android.Phone.BluetoothEnabled;

        public string Address => global::Stubs.Android.Phone.BluetoothAddress;

        /// <summary>
        /// Null while Bluetooth is off, as on Android.
        /// </summary>
        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? scanner : null;

        public BluetoothLeAdvertiser BluetoothLeAdvertiser => IsEnabled ? advertiser : null;

        public ScanMode ScanMode
        {
            get
            {
                if (!IsEnabled)
                {
                    return ScanMode.None;
                }
                lock (this)
                {
                    return DateTime.UtcNow < discoverableUntil ? ScanMode.ConnectableDiscoverable : ScanMode.Connectable;
                }
            }
        }

        public static bool CheckBluetoothAddress(string address)
        {
            return address != null && addressPattern.IsMatch(address);
        }

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (!CheckBluetoothAddress(address))
            {
                throw new ArgumentException(address + " is not a valid Bluetooth address");
            }
            return new BluetoothDevice(address);
        }

        public BluetoothServerSocket ListenUsingInsecureRfcommWithServiceRecord(string name, Java.Util.UUID uuid)
        {
            if (!IsEnabled)
            {
                throw new IOException("Bluetooth is off");
            }
            return new BluetoothServerSocket(name, uuid);
        }

        /// <summary>
        /// No Bluetooth permission is checked here, while Android throws a SecurityException when
        /// the app lacks the permission discovery needs.
        /// </summary>
        public bool StartDiscovery()
        {
            if (!IsEnabled)
            {
                return false;
            }

            var run = new CancellationTokenSource();
            lock (this)
            {
                discovery?.Cancel();
                discovery = run;
            }

            SimulatedDevice[] devices;
            lock (SimulatedDevices.All)
            {
                devices = SimulatedDevices.All.ToArray();
            }

            // No ActionDiscoveryStarted broadcast is sent when discovery begins, unlike Android.
            // The inquiry also ends after 5 seconds rather than Android's usual 12 or so.
            Task.Run(async () =>
            {
                try
                {
                    var elapsed = 0;
                    foreach (var device in devices)
                    {
                        await Task.Delay(FoundDeviceMilliseconds, run.Token);
                        elapsed += FoundDeviceMilliseconds;
                        var found = new Intent(BluetoothDevice.ActionFound)
                            .PutSystemExtra(BluetoothDevice.ExtraDevice, new BluetoothDevice(device.Address))
                            .PutSystemExtra(BluetoothDevice.ExtraRssi, (short)device.Rssi);
                        Application.Context.SendBroadcast(found);
                    }
                    await Task.Delay(Math.Max(0, InquiryMilliseconds - elapsed), run.Token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                lock (this)
                {
                    if (discovery != run)
                    {
                        return;
                    }
                    discovery = null;
                }
                Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            });
            return true;
        }

        /// <summary>
        /// Ends a running discovery, which then reports ActionDiscoveryFinished.
        /// </summary>
        public bool CancelDiscovery()
        {
            if (!IsEnabled)
            {
                return false;
            }

            CancellationTokenSource run;
            lock (this)
            {
                run = discovery;
                discovery = null;
            }
            if (run != null)
            {
                run.Cancel();
                Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            }
            return true;
        }

        /// <summary>
        /// The user granted the request to make the phone discoverable (0: without end).
        /// </summary>
        internal void MakeDiscoverable(int seconds)
        {
            lock (this)
            {
                discoverableUntil = seconds == 0 ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(seconds);
            }
        }
    }
}
