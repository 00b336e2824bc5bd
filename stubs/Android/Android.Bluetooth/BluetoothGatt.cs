// Stands in for the Android API (Mono.Android): Android.Bluetooth.BluetoothGatt, the GATT client,
// and BluetoothGattCallback. It connects to the simulated device at the remote address (a device
// not in range fails as Android does, with status 133 after the connection timeout), discovers its
// GATT table, writes a characteristic by handing the value to the device (SimulatedDevice.Write),
// writes descriptors, and indicates what the device sends (SimulatedDevice.DataSent) on a
// characteristic whose notifications the app enabled (SetCharacteristicNotification and the
// characteristic's client configuration descriptor), in values of at most 20 bytes (ATT MTU 23).
// Each operation and callback takes its turn on the connection, after the time the radio takes,
// and the callbacks run on pool threads, as Android's binder threads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Stubs.Android.Devices;

namespace Android.Bluetooth
{
    public enum GattStatus
    {
        Success = 0,
        RequestNotSupported = 6,
        InvalidOffset = 7,
        InvalidAttributeLength = 13
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connected = 2
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
        }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
        }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
        }

        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }

        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
        }
    }

    public sealed class BluetoothGatt : Java.Lang.Object
    {
        const int ConnectMilliseconds = 150;
        const int ConnectTimeoutMilliseconds = 30000;
        const int DiscoverMilliseconds = 100;
        // One connection interval for each write, descriptor write and indication.
        const int OperationMilliseconds = 30;
        const int AttributeValueSize = 20;
        // Bluedroid's GATT_ERROR, and the status of a link the remote device ended.
        const GattStatus Error = (GattStatus)133;
        const GattStatus TerminatedByPeer = (GattStatus)19;

        readonly BluetoothGattCallback callback;
        readonly object gate = new object();
        readonly List<BluetoothGattService> services = new List<BluetoothGattService>();
        readonly HashSet<BluetoothGattCharacteristic> notifying = new HashSet<BluetoothGattCharacteristic>();
        readonly Dictionary<BluetoothGattCharacteristic, byte[]> remoteConfiguration = new Dictionary<BluetoothGattCharacteristic, byte[]>();
        Task turn = Task.CompletedTask;
        SimulatedDevice remote;
        bool connected;
        bool closed;
        bool cancelled;
        bool busy;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            this.callback = callback;
        }

        public BluetoothDevice Device { get; }

        /// <summary>
        /// The services found by the last discovery; empty before one.
        /// </summary>
        public IList<BluetoothGattService> Services
        {
            get
            {
                lock (gate)
                {
                    return services.ToList();
                }
            }
        }

        public BluetoothGattService GetService(Java.Util.UUID uuid)
        {
            lock (gate)
            {
                return services.FirstOrDefault(service => service.Uuid.Equals(uuid));
            }
        }

        internal void Connect()
        {
            Enqueue(ConnectMilliseconds, () =>
            {
                SimulatedDevice device;
                lock (gate)
                {
                    if (closed || cancelled)
                    {
                        return;
                    }
                    device = Device.Simulated;
                    if (device == null || !BluetoothAdapter.DefaultAdapter.IsEnabled)
                    {
                        Task.Delay(ConnectTimeoutMilliseconds - ConnectMilliseconds).ContinueWith(_ => Enqueue(0, () =>
                        {
                            lock (gate)
                            {
                                if (closed || cancelled)
                                {
                                    return;
                                }
                                cancelled = true;
                            }
                            callback.OnConnectionStateChange(this, Error, ProfileState.Disconnected);
                        }));
                        return;
                    }
                    remote = device;
                    connected = true;
                }
                device.DataSent += OnDataSent;
                device.ConnectionDropped += OnConnectionDropped;
                device.Connect();
                callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
            });
        }

        public bool DiscoverServices()
        {
            lock (gate)
            {
                if (!connected || closed)
                {
                    return false;
                }
            }

            Enqueue(DiscoverMilliseconds, () =>
            {
                lock (gate)
                {
                    if (!connected)
                    {
                        return;
                    }
                    services.Clear();
                    notifying.Clear();
                    remoteConfiguration.Clear();
                    foreach (var serviceUuid in remote.ServiceUuids)
                    {
                        var service = new BluetoothGattService(Java.Util.UUID.FromGuid(serviceUuid), GattServiceType.Primary);
                        if (remote.Characteristics.TryGetValue(serviceUuid, out var characteristicUuids))
                        {
                            foreach (var characteristicUuid in characteristicUuids)
                            {
                                // Every characteristic gets write, notify and indicate properties
                                // and a client configuration descriptor, whatever the device
                                // supports. On Android these come from the remote GATT table.
                                var characteristic = new BluetoothGattCharacteristic(Java.Util.UUID.FromGuid(characteristicUuid),
                                    GattProperty.Write | GattProperty.Notify | GattProperty.Indicate, GattPermission.Read | GattPermission.Write);
                                var configuration = new BluetoothGattDescriptor(BluetoothGattDescriptor.ClientCharacteristicConfiguration,
                                    GattDescriptorPermission.Read | GattDescriptorPermission.Write);
                                configuration.SetValue(BluetoothGattDescriptor.DisableNotificationValue.ToArray());
                                characteristic.AddDescriptor(configuration);
                                service.AddCharacteristic(characteristic);
                            }
                        }
                        services.Add(service);
                    }
                }
                callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        /// <summary>
        /// Lets the characteristic's notifications and indications reach the callback.
        /// </summary>
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            lock (gate)
            {
                if (closed)
                {
                    return false;
                }
                if (enable)
                {
                    notifying.Add(characteristic);
                }
                else
                {
                    notifying.Remove(characteristic);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the characteristic's value to the device; false while not connected, while another
        /// operation is under way or for a characteristic not of this device.
        /// </summary>
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            SimulatedDevice device;
            byte[] value;
            lock (gate)
            {
                if (!connected || closed || busy || characteristic?.Service == null || !services.Contains(characteristic.Service)
                    || !characteristic.Properties.HasFlag(GattProperty.Write))
                {
                    return false;
                }
                busy = true;
                device = remote;
                value = characteristic.GetValue() ?? new byte[0];
            }

            var uuid = characteristic.Uuid.ToGuid();
            Enqueue(OperationMilliseconds, () =>
            {
                lock (gate)
                {
                    busy = false;
                    if (!connected)
                    {
                        return;
                    }
                }
                // The device answers the write first, then handles the data.
                callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
                device.Write(uuid, value);
            });
            return true;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            byte[] value;
            lock (gate)
            {
                if (!connected || closed || busy || descriptor?.Characteristic?.Service == null || !services.Contains(descriptor.Characteristic.Service))
                {
                    return false;
                }
                busy = true;
                value = descriptor.GetValue() ?? new byte[0];
            }

            Enqueue(OperationMilliseconds, () =>
            {
                lock (gate)
                {
                    busy = false;
                    if (!connected)
                    {
                        return;
                    }
                    if (descriptor.Uuid.Equals(BluetoothGattDescriptor.ClientCharacteristicConfiguration))
                    {
                        remoteConfiguration[descriptor.Characteristic] = value;
                    }
                }
                callback.OnDescriptorWrite(this, descriptor, GattStatus.Success);
            });
            return true;
        }

        /// <summary>
        /// Ends the connection, or the attempt to connect; the callback is told.
        /// </summary>
        public void Disconnect()
        {
            lock (gate)
            {
                if (closed)
                {
                    return;
                }
                if (!connected)
                {
                    if (remote == null && !cancelled)
                    {
                        cancelled = true;
                        Enqueue(0, () => callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
                    }
                    return;
                }
            }

            Enqueue(OperationMilliseconds, () =>
            {
                if (Unlink())
                {
                    callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected);
                }
            });
        }

        /// <summary>
        /// Releases the client: no callback after this, and a connection still open ends.
        /// </summary>
        public void Close()
        {
            lock (gate)
            {
                closed = true;
            }
            Unlink();
        }

        void OnDataSent(Guid characteristicUuid, byte[] data)
        {
            var uuid = Java.Util.UUID.FromGuid(characteristicUuid);
            var offset = 0;
            do
            {
                var chunk = data.Skip(offset).Take(AttributeValueSize).ToArray();
                offset += AttributeValueSize;
                Enqueue(OperationMilliseconds, () =>
                {
                    BluetoothGattCharacteristic characteristic;
                    lock (gate)
                    {
                        // Characteristics are found by UUID, so when two services share one, the
                        // value goes to the first. Android tells them apart by handle.
                        characteristic = services.SelectMany(service => service.Characteristics).FirstOrDefault(candidate => candidate.Uuid.Equals(uuid));
                        if (!connected || closed || characteristic == null || !notifying.Contains(characteristic)
                            || !remoteConfiguration.TryGetValue(characteristic, out var configuration) || configuration.Length == 0 || (configuration[0] & 0x03) == 0)
                        {
                            return;
                        }
                    }
                    characteristic.SetValue(chunk);
                    callback.OnCharacteristicChanged(this, characteristic);
                });
            }
            while (offset < data.Length);
        }

        void OnConnectionDropped()
        {
            Enqueue(0, () =>
            {
                if (Unlink())
                {
                    callback.OnConnectionStateChange(this, TerminatedByPeer, ProfileState.Disconnected);
                }
            });
        }

        /// <summary>
        /// Leaves the device; true when there was a connection to leave and the client is open.
        /// </summary>
        bool Unlink()
        {
            SimulatedDevice device;
            bool open;
            lock (gate)
            {
                if (!connected)
                {
                    return false;
                }
                connected = false;
                busy = false;
                device = remote;
                open = !closed;
            }
            device.DataSent -= OnDataSent;
            device.ConnectionDropped -= OnConnectionDropped;
            if (device.IsConnected)
            {
                device.Disconnect();
            }
            return open;
        }

        void Enqueue(int delayMilliseconds, Action action)
        {
            lock (gate)
            {
                turn = turn.ContinueWith(async _ =>
                {
                    if (delayMilliseconds > 0)
                    {
                        await Task.Delay(delayMilliseconds);
                    }
                    lock (gate)
                    {
                        if (closed)
                        {
                            return;
                        }
                    }
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Unhandled exception in a GATT callback: {ex}", nameof(BluetoothGatt));
                    }
                }, TaskScheduler.Default).Unwrap();
            }
        }
    }
}
