/*
 * Connects lock sessions to simulated locks instead of real Bluetooth. Register loads
 * devices.json, registers the factory as the ISessionTransportFactory singleton, and every BLE
 * central request then gets a new SimulatedLockTransport for the lock with the requested serial. A
 * transport must be set up before it writes: setup subscribes to the lock's DataSent and connects,
 * writes split the data into chunks, incoming data is passed to ReceivedTransportData, and Cleanup
 * undoes the subscription and the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Sessions.Transports;
using Stubs.Android.Devices;
using Xamarin.Forms;

namespace DalviDexPI.Tests.DigitalKey
{
    /// <summary>
    /// The BLE link of a lock session to a simulated Tyra lock: the app's writes go to the lock in
    /// 20-byte chunks, the lock's indications come back as received transport data.
    /// </summary>
    internal sealed class SimulatedLockTransport : AbstractSessionDiscoverableIdentifierTransport
    {
        /// <summary>
        /// For example, a 45-byte message goes to the lock as three writes of 20, 20 and 5 bytes.
        /// </summary>
        private const int BLE_CHUNK_SIZE = 20;

        private readonly TyraLock device;

        public SimulatedLockTransport(TyraLock device)
        {
            this.device = device;
        }

        public override SessionTransportType TransportType => SessionTransportType.Ble;

        protected override Task<bool> SetupTransport(TimeSpan timeout)
        {
            // The handler is attached before Connect, so any data the lock sends while connecting
            // is already forwarded.
            device.DataSent += DeviceSent;
            device.Connect();
            Connected = true;
            return Task.FromResult(true);
        }

        protected override Task<bool> WriteTransportData(byte[] data)
        {
            // The loop stops early if Connected turns false, and the returned Connected then
            // reports a cut-short write as false. Empty data makes no writes and just returns
            // Connected.
            for (int offset = 0; offset < data.Length && Connected; offset += BLE_CHUNK_SIZE)
            {
                device.Write(TyraLock.CharacteristicUuid, data.Skip(offset).Take(BLE_CHUNK_SIZE).ToArray());
            }
            return Task.FromResult(Connected);
        }

        public override Task<bool> Cleanup(bool forced = false)
        {
            // Detaching the handler keeps a later transport to the same lock from receiving each
            // indication twice.
            device.DataSent -= DeviceSent;
            device.Disconnect();
            Connected = false;
            return base.Cleanup(forced);
        }

        private void DeviceSent(Guid characteristic, byte[] data)
        {
            ReceivedTransportData(data);
        }
    }

    /// <summary>
    /// Hands lock sessions a link to the simulated locks of stubs/Android/Devices/devices.json,
    /// found by serial number (the BLE name); only BLE central links are made.
    /// </summary>
    internal sealed class SimulatedLockTransports : ISessionTransportFactory
    {
        public List<TyraLock> Locks { get; }

        private SimulatedLockTransports(List<TyraLock> locks)
        {
            Locks = locks;
        }

        public static SimulatedLockTransports Register()
        {
            // The device file is read from the test output folder.
            SimulatedDevices.Load(Path.Combine(AppContext.BaseDirectory, "DigitalKey", "devices.json"));
            SimulatedLockTransports factory = new SimulatedLockTransports(SimulatedDevices.All.OfType<TyraLock>().ToList());
            // Later lookups of ISessionTransportFactory through DependencyService get this same
            // instance.
            DependencyService.RegisterSingleton<ISessionTransportFactory>(factory);
            return factory;
        }

        /// <summary>
        /// Single throws when no lock, or more than one, has the serial.
        /// </summary>
        public TyraLock this[string serialNumber] => Locks.Single(l => l.SerialNumber == serialNumber);

        public AbstractSessionDiscoverableIdentifierTransport GetBleCentralTransport(string serviceUuid, string protocolCharateristicUuid, string serialNumber, string remoteMacAddress = null, string discoveredIdentifier = null)
        {
            // Only the serial number picks the lock; the UUIDs, address and identifier are
            // ignored, and each call makes a fresh transport.
            return new SimulatedLockTransport(this[serialNumber]);
        }

        public AbstractSessionTransport GetRfcommClientTransport(string serviceUuid, string remoteMacAddress = null, bool autoFindServer = true, bool waitForDisconnect = true)
        {
            throw new NotSupportedException("The tests reach the locks over BLE only");
        }

        public AbstractSessionTransport GetRfcommServerTransport(string serviceUuid, bool waitForDisconnect = true)
        {
            throw new NotSupportedException("The tests reach the locks over BLE only");
        }

        public AbstractSessionTransport GetBlePeripheralTransport(string serviceUuid, string protocolCharateristicUuid, byte[] manufacturerData = null, int manufacturerId = 0)
        {
            throw new NotSupportedException("The tests reach the locks over BLE only");
        }
    }
}
