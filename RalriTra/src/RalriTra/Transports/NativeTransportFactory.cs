/*
 * Hands out Android transports for sessions: one RFCOMM client and one RFCOMM server, plus one BLE
 * central and one BLE peripheral on API 21 or later. All are created once in the constructor. Each
 * getter writes its arguments onto that single instance and returns it, so a later call
 * reconfigures an object handed out earlier. The BLE getters throw NotSupportedException when the
 * API level left the matching field null.
 */
using System;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using Java.Util;
using RalriTra.Transports;

namespace RalriTra.Transports
{
    public class NativeTransportFactory : ISessionTransportFactory
    {
        private const string DEBUG_TAG = "NativeTransportFactory";

        private readonly AbstractNativeBleCentralTransport bleCentralTransport;
        private readonly AbstractNativeBlePeripheralTransport blePeripheralTransport;
        private readonly NativeRfcommClientTransport rfcommClientTransport;
        private readonly NativeRfcommServerTransport rfcommServerTransport;

        /// <summary>
        /// Logs the detected API level; the integer comparisons below decide which BLE transports
        /// exist.
        /// </summary>
        public NativeTransportFactory()
        {
            int sdk = (int)Android.OS.Build.VERSION.SdkInt;
            Logger.Debug(DEBUG_TAG, "Creating Android-native transport factory (detected API: " + sdk + ")", ".ctor");

            // Below Lollipop both BLE fields stay null, which the BLE getters check before use.
            if (sdk >= (int)Android.OS.BuildVersionCodes.Lollipop)
                bleCentralTransport = new NativeApi21BleCentralTransport();

            if (sdk >= (int)Android.OS.BuildVersionCodes.Lollipop)
                blePeripheralTransport = new NativeApi21BlePeripheralTransport();

            rfcommClientTransport = new NativeRfcommClientTransport();
            rfcommServerTransport = new NativeRfcommServerTransport();
        }

        public AbstractSessionTransport GetRfcommClientTransport(string serviceUuid, string remoteMacAddress = null, bool autoFindServer = true, bool waitForDisconnect = true)
        {
            // UUID.FromString throws for a string not in UUID form. IsCancelled is cleared so that
            // a transport cancelled in an earlier session can connect again.
            rfcommClientTransport.ServiceUUID = UUID.FromString(serviceUuid);
            rfcommClientTransport.RemoteDeviceAddress = remoteMacAddress.GetValue();
            rfcommClientTransport.AutoFindServer = autoFindServer;
            rfcommClientTransport.WaitForDisconnect = waitForDisconnect;
            rfcommClientTransport.IsCancelled = false;

            return rfcommClientTransport;
        }

        /// <summary>
        /// Same reuse as the client getter: the single server instance is given the new service
        /// UUID and disconnect setting and has its cancel flag cleared.
        /// </summary>
        public AbstractSessionTransport GetRfcommServerTransport(string serviceUuid, bool waitForDisconnect = true)
        {
            rfcommServerTransport.ServiceUUID = UUID.FromString(serviceUuid);
            rfcommServerTransport.WaitForDisconnect = waitForDisconnect;
            rfcommServerTransport.IsCancelled = false;

            return rfcommServerTransport;
        }

        public AbstractSessionDiscoverableIdentifierTransport GetBleCentralTransport(string serviceUuid, string protocolCharateristicUuid, string serialNumber, string remoteMacAddress = null, string discoveredIdentifier = null)
        {
            if (null == bleCentralTransport)
            {
                throw new NotSupportedException("Need atleast Api level 21");
            }

            bleCentralTransport.SerialNumber = serialNumber;
            bleCentralTransport.ServiceUUID = UUID.FromString(serviceUuid);
            bleCentralTransport.ProtocolCharacteristicUUID = UUID.FromString(protocolCharateristicUuid);
            bleCentralTransport.RemoteDeviceAddress = remoteMacAddress.GetValue();
            return bleCentralTransport;
        }

        public AbstractSessionTransport GetBlePeripheralTransport(string serviceUuid, string protocolCharateristicUuid, byte[] manufacturerData = null, int manufacturerId = 0)
        {
            if (null == blePeripheralTransport)
                throw new NotSupportedException("Need atleast Api level 21");

            blePeripheralTransport.ServiceUUID = UUID.FromString(serviceUuid);
            // A blank characteristic UUID leaves the characteristic null instead of passing it to
            // UUID.FromString. Null manufacturer data is replaced by an empty array.
            blePeripheralTransport.ProtocolCharacteristicUUID = !string.IsNullOrWhiteSpace(protocolCharateristicUuid) ? UUID.FromString(protocolCharateristicUuid) : null;
            blePeripheralTransport.ManufacturerData = manufacturerData ?? new byte[] { };
            blePeripheralTransport.ManufacturerId = manufacturerId;
            return blePeripheralTransport;
        }
    }
}
