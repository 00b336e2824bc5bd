// Stands in for the Android API (Mono.Android): Android.Bluetooth.BluetoothManager and the GATT
// server (BluetoothGattServer, BluetoothGattServerCallback) of the phone's peripheral role. It
// holds the services the app publishes; the simulated devices are peripherals only, so no central
// connects to it here and there is no one to notify or answer.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Bluetooth
{
    public sealed class BluetoothManager : Java.Lang.Object
    {
        internal BluetoothManager()
        {
        }

        /// <summary>
        /// Null while Bluetooth is off.
        /// </summary>
        public BluetoothGattServer OpenGattServer(Context context, BluetoothGattServerCallback callback)
        {
            return BluetoothAdapter.DefaultAdapter.IsEnabled ? new BluetoothGattServer(callback) : null;
        }
    }

    public abstract class BluetoothGattServerCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothDevice device, ProfileState status, ProfileState newState)
        {
        }

        public virtual void OnCharacteristicReadRequest(BluetoothDevice device, int requestId, int offset, BluetoothGattCharacteristic characteristic)
        {
        }

        public virtual void OnCharacteristicWriteRequest(BluetoothDevice device, int requestId, BluetoothGattCharacteristic characteristic, bool preparedWrite, bool responseNeeded, int offset, byte[] value)
        {
        }

        public virtual void OnDescriptorReadRequest(BluetoothDevice device, int requestId, int offset, BluetoothGattDescriptor descriptor)
        {
        }

        public virtual void OnDescriptorWriteRequest(BluetoothDevice device, int requestId, BluetoothGattDescriptor descriptor, bool preparedWrite, bool responseNeeded, int offset, byte[] value)
        {
        }

        public virtual void OnNotificationSent(BluetoothDevice device, GattStatus status)
        {
        }
    }

    public sealed class BluetoothGattServer : Java.Lang.Object
    {
        readonly BluetoothGattServerCallback callback;
        readonly List<BluetoothGattService> services = new List<BluetoothGattService>();
        bool closed;

        internal BluetoothGattServer(BluetoothGattServerCallback callback)
        {
            this.callback = callback;
        }

        public bool AddService(BluetoothGattService service)
        {
            lock (services)
            {
                if (closed || services.Contains(service))
                {
                    return false;
                }
                services.Add(service);
                return true;
            }
        }

        public bool RemoveService(BluetoothGattService service)
        {
            lock (services)
            {
                return services.Remove(service);
            }
        }

        public void Close()
        {
            lock (services)
            {
                closed = true;
                services.Clear();
            }
        }

        /// <summary>
        /// No central is connected here: there is no connection to cancel.
        /// </summary>
        public void CancelConnection(BluetoothDevice device)
        {
        }

        /// <summary>
        /// False: the device is not a connected central.
        /// </summary>
        public bool NotifyCharacteristicChanged(BluetoothDevice device, BluetoothGattCharacteristic characteristic, bool confirm)
        {
            return false;
        }

        /// <summary>
        /// False: no central made the request.
        /// </summary>
        public bool SendResponse(BluetoothDevice device, int requestId, GattStatus status, int offset, byte[] value)
        {
            return false;
        }
    }
}
