// Stand-in for a Bluetooth device near the phone: there is no radio here. The Android Bluetooth
// stand-in finds these devices by scan and discovery, carries the app's writes to them and their
// answers back (BLE: one write or indication per call, RFCOMM: the stream, characteristic Guid.Empty).
// A device that acts as a central sees the phone's advertisements and reaches the app's GATT server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Android.Devices
{
    public abstract class SimulatedDevice
    {
        public string Address { get; set; }
        public string Name { get; set; }
        public List<Guid> ServiceUuids { get; set; } = new List<Guid>();
        public int Rssi { get; set; } = -60;
        public int DeviceClass { get; set; }

        /// <summary>
        /// The device's GATT table: the characteristics of each of its services, by service UUID.
        /// A central finds these after service discovery, each writable, notifying and indicating.
        /// </summary>
        public Dictionary<Guid, List<Guid>> Characteristics { get; set; } = new Dictionary<Guid, List<Guid>>();

        [JsonIgnore]
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Raised for data the device sends to the phone on a characteristic.
        /// </summary>
        public event Action<Guid, byte[]> DataSent;

        /// <summary>
        /// Raised when the device ends the connection itself.
        /// </summary>
        public event Action ConnectionDropped;

        public virtual void Connect()
        {
            IsConnected = true;
        }

        public virtual void Disconnect()
        {
            IsConnected = false;
        }

        /// <summary>
        /// Data the phone wrote to the device on a characteristic.
        /// </summary>
        public abstract void Write(Guid characteristic, byte[] data);

        /// <summary>
        /// The phone started advertising the services (BluetoothLeAdvertiser); a device that acts
        /// as a central may connect to it (BluetoothGattServer.ConnectCentral).
        /// </summary>
        public virtual void PhoneAdvertising(IReadOnlyList<Guid> serviceUuids)
        {
        }

        /// <summary>
        /// Data the phone's GATT server sent the device, connected to it as a central, on a
        /// characteristic.
        /// </summary>
        public virtual void PhoneNotified(Guid characteristic, byte[] data)
        {
        }

        protected void Send(Guid characteristic, byte[] data)
        {
            DataSent?.Invoke(characteristic, data);
        }

        /// <summary>
        /// The device ends the connection (as a lock drops the link when a session is over).
        /// </summary>
        protected void DropConnection()
        {
            IsConnected = false;
            ConnectionDropped?.Invoke();
        }
    }

    /// <summary>
    /// The devices in range, placed by a data file: a JSON list of objects whose "Type" names a
    /// SimulatedDevice class of this namespace and whose other fields are its properties.
    /// </summary>
    public static class SimulatedDevices
    {
        public static List<SimulatedDevice> All { get; } = new List<SimulatedDevice>();

        public static SimulatedDevice Find(string address)
        {
            lock (All)
            {
                return All.FirstOrDefault(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static void Load(string dataFile)
        {
            var devices = JArray.Parse(File.ReadAllText(dataFile))
                .Select(item => (SimulatedDevice)item.ToObject(typeof(SimulatedDevice).Assembly.GetType(typeof(SimulatedDevice).Namespace + "." + (string)item["Type"], true)))
                .ToList();
            lock (All)
            {
                All.Clear();
                All.AddRange(devices);
            }
        }
    }
}
