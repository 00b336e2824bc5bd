// Stands in for the Android API (Mono.Android): Android.Bluetooth.BluetoothDevice (a remote device
// by address; its name, type and class are those of the simulated device at that address, when one
// is in range), BluetoothClass and bonding (a device in range accepts a bond).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Stubs.Android.Devices;
using Application = Android.App.Application;

namespace Android.Bluetooth
{
    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }

    public enum BluetoothDeviceType
    {
        Unknown = 0,
        Classic = 1,
        Le = 2,
        Dual = 3
    }

    public enum BluetoothTransports
    {
        Le = 2
    }

    public enum MajorDeviceClass
    {
        Uncategorized = 0x1F00
    }

    public sealed class BluetoothClass : Java.Lang.Object
    {
        readonly int deviceClass;

        internal BluetoothClass(int deviceClass)
        {
            this.deviceClass = deviceClass;
        }

        public MajorDeviceClass MajorDeviceClass => (MajorDeviceClass)(deviceClass & 0x1F00);

        public override string ToString()
        {
            return deviceClass.ToString("x");
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionUuid = "android.bluetooth.device.action.UUID";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraRssi = "android.bluetooth.device.extra.RSSI";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";

        const int BondingMilliseconds = 1000;

        static readonly Dictionary<string, Bond> bonds = new Dictionary<string, Bond>();

        internal BluetoothDevice(string address)
        {
            Address = address.ToUpperInvariant();
        }

        public string Address { get; }

        /// <summary>
        /// Null while the device is not in range (its name is not known).
        /// </summary>
        public string Name => Simulated?.Name;

        public BluetoothDeviceType Type
        {
            get
            {
                var device = Simulated;
                if (device == null)
                {
                    return BluetoothDeviceType.Unknown;
                }
                var classic = device.DeviceClass != 0;
                var le = device.ServiceUuids.Count > 0;
                return classic && le ? BluetoothDeviceType.Dual : classic ? BluetoothDeviceType.Classic : le ? BluetoothDeviceType.Le : BluetoothDeviceType.Unknown;
            }
        }

        public BluetoothClass BluetoothClass
        {
            get
            {
                var device = Simulated;
                return device == null ? null : new BluetoothClass(device.DeviceClass);
            }
        }

        public Bond BondState
        {
            get
            {
                lock (bonds)
                {
                    return bonds.TryGetValue(Address, out var state) ? state : Bond.None;
                }
            }
        }

        internal SimulatedDevice Simulated => SimulatedDevices.Find(Address);

        /// <summary>
        /// Starts bonding: Bonding at once, then Bonded when the device is in range, else None, each
        /// told by an ActionBondStateChanged broadcast.
        /// </summary>
        public bool CreateBond()
        {
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                return false;
            }
            lock (bonds)
            {
                if (BondState != Bond.None)
                {
                    return false;
                }
                bonds[Address] = Bond.Bonding;
            }
            BroadcastBondState(Bond.Bonding);

            Task.Run(async () =>
            {
                await Task.Delay(BondingMilliseconds);
                var state = Simulated != null ? Bond.Bonded : Bond.None;
                lock (bonds)
                {
                    bonds[Address] = state;
                }
                BroadcastBondState(state);
            });
            return true;
        }

        /// <summary>
        /// The context, autoConnect and transport arguments are ignored, so there is always one
        /// direct attempt that fails after the timeout. On Android, autoConnect true instead keeps
        /// waiting for the device with no timeout.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport)
        {
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect();
            return gatt;
        }

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid)
        {
            return new BluetoothSocket(this, uuid);
        }

        void BroadcastBondState(Bond state)
        {
            // The broadcast carries no previous-bond-state extra, which Android's
            // ActionBondStateChanged includes.
            Application.Context.SendBroadcast(new Intent(ActionBondStateChanged)
                .PutSystemExtra(ExtraDevice, this)
                .PutSystemExtra(ExtraBondState, (int)state));
        }

        public override bool Equals(object obj)
        {
            return obj is BluetoothDevice other && other.Address == Address;
        }

        public override int GetHashCode()
        {
            return Address.GetHashCode();
        }

        public override string ToString()
        {
            return Address;
        }
    }
}
