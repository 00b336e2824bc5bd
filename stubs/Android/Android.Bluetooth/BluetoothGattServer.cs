// Stands in for the Android API (Mono.Android): Android.Bluetooth.BluetoothManager and the GATT
// server (BluetoothGattServer, BluetoothGattServerCallback) of the phone's peripheral role. It
// holds the services the app publishes. A simulated device that acts as a central (a friend phone)
// connects to the phone and reaches every open server: its connection, its client configuration
// descriptor and characteristic writes (each asking for a response) and its disconnection come to
// the callback as requests of the device at its address, and what a server notifies reaches the
// device (SimulatedDevice.PhoneNotified) once the device enabled it in the characteristic's client
// configuration descriptor. Each request and notification takes its turn, after the time the radio
// takes, and the callbacks run on pool threads, as Android's binder threads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Stubs.Android.Devices;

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
        const int ConnectMilliseconds = 150;
        // One connection interval for each request of a central and each notification.
        const int OperationMilliseconds = 30;

        // The servers the app holds open, and the centrals connected to the phone.
        static readonly List<BluetoothGattServer> opened = new List<BluetoothGattServer>();
        static readonly List<SimulatedDevice> centrals = new List<SimulatedDevice>();
        static Task turn = Task.CompletedTask;
        static int requestId;

        readonly BluetoothGattServerCallback callback;
        readonly List<BluetoothGattService> services = new List<BluetoothGattService>();
        bool closed;

        internal BluetoothGattServer(BluetoothGattServerCallback callback)
        {
            this.callback = callback;
            lock (opened)
            {
                opened.Add(this);
            }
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
            lock (opened)
            {
                opened.Remove(this);
            }
        }

        /// <summary>
        /// Ends the connection of a central; the servers are told it disconnected.
        /// </summary>
        public void CancelConnection(BluetoothDevice device)
        {
            DisconnectCentral(Central(device));
        }

        /// <summary>
        /// Sends the characteristic's value to a connected central that enabled its notifications
        /// or indications; false otherwise. OnNotificationSent follows.
        /// </summary>
        public bool NotifyCharacteristicChanged(BluetoothDevice device, BluetoothGattCharacteristic characteristic, bool confirm)
        {
            var central = Central(device);
            var configuration = characteristic?.GetDescriptor(BluetoothGattDescriptor.ClientCharacteristicConfiguration)?.GetValue();
            if (central == null || closed || configuration == null || configuration.Length == 0 || (configuration[0] & 0x03) == 0)
            {
                return false;
            }

            var uuid = characteristic.Uuid.ToGuid();
            var value = characteristic.GetValue() ?? new byte[0];
            Enqueue(OperationMilliseconds, () =>
            {
                central.PhoneNotified(uuid, value);
                callback.OnNotificationSent(device, GattStatus.Success);
            });
            return true;
        }

        /// <summary>
        /// True for a request of a connected central: the central goes on once it has the response.
        /// </summary>
        public bool SendResponse(BluetoothDevice device, int requestId, GattStatus status, int offset, byte[] value)
        {
            return Central(device) != null;
        }

        /// <summary>
        /// A simulated device connects to the phone as a central; false while the app holds no
        /// server open.
        /// </summary>
        internal static bool ConnectCentral(SimulatedDevice central)
        {
            lock (opened)
            {
                if (opened.Count == 0 || centrals.Contains(central))
                {
                    return false;
                }
                centrals.Add(central);
            }
            ToServers(central, ConnectMilliseconds, (server, device) => server.callback.OnConnectionStateChange(device, (ProfileState)GattStatus.Success, ProfileState.Connected));
            return true;
        }

        /// <summary>
        /// The central writes the characteristic's client configuration descriptor (e.g.
        /// BluetoothGattDescriptor.EnableIndicationValue).
        /// </summary>
        internal static void WriteDescriptorFromCentral(SimulatedDevice central, Guid characteristicUuid, byte[] value)
        {
            ToServers(central, OperationMilliseconds, (server, device) =>
            {
                var descriptor = server.Find(characteristicUuid)?.GetDescriptor(BluetoothGattDescriptor.ClientCharacteristicConfiguration);
                if (descriptor != null)
                {
                    server.callback.OnDescriptorWriteRequest(device, Interlocked.Increment(ref requestId), descriptor, false, true, 0, value.ToArray());
                }
            });
        }

        internal static void WriteFromCentral(SimulatedDevice central, Guid characteristicUuid, byte[] value)
        {
            ToServers(central, OperationMilliseconds, (server, device) =>
            {
                var characteristic = server.Find(characteristicUuid);
                if (characteristic != null)
                {
                    server.callback.OnCharacteristicWriteRequest(device, Interlocked.Increment(ref requestId), characteristic, false, true, 0, value.ToArray());
                }
            });
        }

        internal static void DisconnectCentral(SimulatedDevice central)
        {
            lock (opened)
            {
                if (central == null || !centrals.Remove(central))
                {
                    return;
                }
            }
            ToServers(central, OperationMilliseconds, (server, device) => server.callback.OnConnectionStateChange(device, (ProfileState)GattStatus.Success, ProfileState.Disconnected));
        }

        static SimulatedDevice Central(BluetoothDevice device)
        {
            lock (opened)
            {
                return centrals.FirstOrDefault(central => string.Equals(central.Address, device?.Address, StringComparison.OrdinalIgnoreCase));
            }
        }

        BluetoothGattCharacteristic Find(Guid characteristicUuid)
        {
            lock (services)
            {
                return services.SelectMany(service => service.Characteristics).FirstOrDefault(characteristic => characteristic.Uuid.ToGuid() == characteristicUuid);
            }
        }

        /// <summary>
        /// Tells each open server, in its turn after the delay, of the central's request.
        /// </summary>
        static void ToServers(SimulatedDevice central, int delayMilliseconds, Action<BluetoothGattServer, BluetoothDevice> request)
        {
            Enqueue(delayMilliseconds, () =>
            {
                BluetoothGattServer[] servers;
                lock (opened)
                {
                    servers = opened.ToArray();
                }
                foreach (var server in servers)
                {
                    request(server, new BluetoothDevice(central.Address));
                }
            });
        }

        static void Enqueue(int delayMilliseconds, Action action)
        {
            lock (opened)
            {
                turn = turn.ContinueWith(async _ =>
                {
                    await Task.Delay(delayMilliseconds);
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Unhandled exception in a GATT server callback: {ex}", nameof(BluetoothGattServer));
                    }
                }, TaskScheduler.Default).Unwrap();
            }
        }
    }
}
