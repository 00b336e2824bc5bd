// Stands in for the Android API (Mono.Android): the GATT attributes: Android.Bluetooth
// .BluetoothGattService, BluetoothGattCharacteristic, BluetoothGattDescriptor and their property,
// permission and type values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Bluetooth
{
    /// <summary>
    /// Android's characteristic properties also include Broadcast, Read, WriteNoResponse,
    /// SignedWrite and ExtendedProps, but this stub keeps only these three, with Android's values.
    /// </summary>
    [Flags]
    public enum GattProperty
    {
        Write = 0x08,
        Notify = 0x10,
        Indicate = 0x20
    }

    [Flags]
    public enum GattPermission
    {
        Read = 0x01,
        Write = 0x10
    }

    [Flags]
    public enum GattDescriptorPermission
    {
        Read = 0x01,
        Write = 0x10
    }

    /// <summary>
    /// Only Primary is here, while Android also has Secondary, with value 1.
    /// </summary>
    public enum GattServiceType
    {
        Primary = 0
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        readonly List<BluetoothGattCharacteristic> characteristics = new List<BluetoothGattCharacteristic>();

        /// <summary>
        /// The service type is dropped, so this service cannot report whether it is primary, unlike
        /// Android's service, which keeps it.
        /// </summary>
        public BluetoothGattService(Java.Util.UUID uuid, GattServiceType serviceType)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            lock (characteristics)
            {
                characteristics.Add(characteristic);
            }
            characteristic.Service = this;
            return true;
        }

        public BluetoothGattCharacteristic GetCharacteristic(Java.Util.UUID uuid)
        {
            lock (characteristics)
            {
                return characteristics.FirstOrDefault(characteristic => characteristic.Uuid.Equals(uuid));
            }
        }

        internal IReadOnlyList<BluetoothGattCharacteristic> Characteristics
        {
            get
            {
                lock (characteristics)
                {
                    return characteristics.ToList();
                }
            }
        }

        public override string ToString()
        {
            return "BluetoothGattService " + Uuid;
        }
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        readonly List<BluetoothGattDescriptor> descriptors = new List<BluetoothGattDescriptor>();
        byte[] value;

        /// <summary>
        /// The permissions are dropped here, while Android's characteristic keeps them and reports
        /// them back.
        /// </summary>
        public BluetoothGattCharacteristic(Java.Util.UUID uuid, GattProperty properties, GattPermission permissions)
        {
            Uuid = uuid;
            Properties = properties;
        }

        public Java.Util.UUID Uuid { get; }

        public GattProperty Properties { get; }

        internal BluetoothGattService Service { get; set; }

        public bool AddDescriptor(BluetoothGattDescriptor descriptor)
        {
            lock (descriptors)
            {
                descriptors.Add(descriptor);
            }
            descriptor.Characteristic = this;
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(Java.Util.UUID uuid)
        {
            lock (descriptors)
            {
                return descriptors.FirstOrDefault(descriptor => descriptor.Uuid.Equals(uuid));
            }
        }

        public byte[] GetValue()
        {
            lock (descriptors)
            {
                return value;
            }
        }

        public bool SetValue(byte[] value)
        {
            lock (descriptors)
            {
                this.value = value?.ToArray();
            }
            return true;
        }

        public override string ToString()
        {
            return "BluetoothGattCharacteristic " + Uuid;
        }
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        byte[] value;

        /// <summary>
        /// As with characteristics, the descriptor's permissions are not kept here.
        /// </summary>
        public BluetoothGattDescriptor(Java.Util.UUID uuid, GattDescriptorPermission permissions)
        {
            Uuid = uuid;
        }

        /// <summary>
        /// The values a central writes to a client characteristic configuration descriptor.
        /// </summary>
        public static IList<byte> EnableNotificationValue => new byte[] { 0x01, 0x00 };

        public static IList<byte> EnableIndicationValue => new byte[] { 0x02, 0x00 };

        public static IList<byte> DisableNotificationValue => new byte[] { 0x00, 0x00 };

        internal static readonly Java.Util.UUID ClientCharacteristicConfiguration = Java.Util.UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");

        public Java.Util.UUID Uuid { get; }

        public BluetoothGattCharacteristic Characteristic { get; internal set; }

        public byte[] GetValue()
        {
            lock (this)
            {
                return value;
            }
        }

        public bool SetValue(byte[] value)
        {
            lock (this)
            {
                this.value = value?.ToArray();
            }
            return true;
        }

        public override string ToString()
        {
            return "BluetoothGattDescriptor " + Uuid;
        }
    }
}
