/*
 * Implements the central side of a BLE session transport on Android. It finds a peripheral by
 * address or by scanning, optionally bonds, connects over GATT and enables indications on one
 * protocol characteristic. After that it writes session data in 20-byte chunks and forwards
 * indications as received data. The caller-side async methods post request messages to a private
 * HandlerThread, then block a pool thread on an AutoResetEvent that the handler, a GATT callback,
 * the bond-state receiver, the scan path or Cancel sets. GATT callbacks are posted to the same
 * handler, so requests and their results are processed one at a time on that thread.
 * SetupTransport has to succeed before WriteTransportData can send, and Cleanup tears down the
 * scan, the GATT link and the receiver and resets the wait events for the next attempt.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Android.Content;
using Android.Bluetooth;
using Java.Lang;
using Android.OS;
using Android.App;
using SharedCore.Sessions.Transports;
using SharedCore.Helpers;
using SharedCore.Logging;

namespace RalriTra.Transports
{
    /// <summary>
    /// Connection state lives in fields shared by the caller's async methods, the handler thread,
    /// the bond receiver and the subclasses' scan callbacks. Connected, from the base class, is the
    /// flag that WriteTransportData, the disconnect path and the final result of a connection
    /// attempt all test.
    /// </summary>
    public abstract class AbstractNativeBleCentralTransport : AbstractSessionDiscoverableIdentifierTransport
    {
        private const string DEBUG_TAG = nameof(AbstractNativeBleCentralTransport);

        //We split up any large data into smaller sizes of 20 bytes (23 - 3).
        private const int MAX_PROTOCOL_CHARACTERISTIC_WRITE_CHUNK_SIZE = 20;

        /// <summary>
        /// Resolved lazily in SetupTransport from the default adapter and then handed to the
        /// subclass hooks for setup, scanning and stopping the scan.
        /// </summary>
        protected BluetoothAdapter BluetoothAdapter;
        /// <summary>
        /// The peripheral of the current attempt. The handler sets it on the address path and
        /// OnDiscoveredDevice sets it on the scan path. BondStateChanged clears it when bonding
        /// fails, and disconnect and cleanup clear it too, so several threads write it.
        /// </summary>
        protected BluetoothDevice CurrentDevice;

        /// <summary>
        /// Assigned on the handler thread from ConnectGatt. The disconnect and dispose handlers
        /// compare the gatt they receive against this field, so only the current gatt is
        /// disconnected or closed, while any other gatt just signals completion.
        /// </summary>
        private BluetoothGatt CurrentGatt;
        /// <summary>
        /// Found after service discovery. DataReceived and WroteDescriptorValue act only on this
        /// characteristic, and WriteTransportData refuses to write while it is null.
        /// </summary>
        private BluetoothGattCharacteristic ProtocolCharacteristic;
        /// <summary>
        /// Set when a connect or disconnect reports the ERROR status, and cleared once a connection
        /// attempt has completed its descriptor write.
        /// </summary>
        private bool ForceScan;
        /// <summary>
        /// Written only on the handler thread, by OnStartScanning and OnStopScanning.
        /// StartScanning, StopScanning and Cancel read it from other threads.
        /// </summary>
        private bool isScanning;
        /// <summary>
        /// A non-null value means the receiver is registered. SetupTransport registers it only
        /// while this is null, and Cleanup unregisters it and sets it back to null.
        /// </summary>
        private BondStateChangeReceiver Receiver;

        /// <summary>
        /// Subclass hooks. SetupAdapter runs once, when the adapter is first resolved. The four
        /// hooks below it are invoked from HandlerReceivedMessage on the handler thread, so they
        /// run in order with the other queued messages.
        /// </summary>
        protected abstract void SetupAdapter(BluetoothAdapter adapter);
        protected abstract void StartScanning(BluetoothAdapter adapter);
        protected abstract void StopScanning(BluetoothAdapter adapter);
        protected abstract bool CreateBond(BluetoothDevice device);
        /// <summary>
        /// The returned gatt becomes CurrentGatt, and the callback passed in posts the GATT events
        /// this class handles back to the handler.
        /// </summary>
        protected abstract BluetoothGatt ConnectGatt(BluetoothDevice device, BluetoothGattCallback callback);

        #region Internal classes

        #region Base-classes
        /// <summary>
        /// Base of every handler payload. It derives from Java.Lang.Object because an Android
        /// Message carries its Obj as a Java object, which is what lets SendMessageToHandler pass
        /// these instances through the looper.
        /// </summary>
        internal abstract class AbstractBleCentralHandlerMessageData : Java.Lang.Object
        {
            protected AbstractBleCentralHandlerMessageData() { }
        }

        /// <summary>
        /// Payload for the requests aimed at a BluetoothDevice, which are bonding and connecting.
        /// </summary>
        internal abstract class AbstractDeviceBleCentralHandlerMessageData : AbstractBleCentralHandlerMessageData
        {
            internal BluetoothDevice Device { get; private set; }

            protected AbstractDeviceBleCentralHandlerMessageData(BluetoothDevice device) : base()
            {
                Device = device;
            }
        }

        /// <summary>
        /// Payload for requests and callback results tied to one BluetoothGatt. The handlers use
        /// the gatt carried here rather than CurrentGatt, and several compare the two to skip work
        /// for a gatt that is no longer current.
        /// </summary>
        internal abstract class AbstractGattBleCentralHandlerMessageData : AbstractBleCentralHandlerMessageData
        {
            internal BluetoothGatt Gatt { get; private set; }

            protected AbstractGattBleCentralHandlerMessageData(BluetoothGatt gatt) : base()
            {
                Gatt = gatt;
            }
        }
        #endregion

        #region Central handler messages
        /// <summary>
        /// Carries an address that CreateBluetoothDevice has already processed and checked; the
        /// handler turns it into CurrentDevice.
        /// </summary>
        internal class CreateCurrentDevicerBleCentralHandlerMessageData : AbstractBleCentralHandlerMessageData
        {
            internal string DeviceAddress { get; private set; }

            public CreateCurrentDevicerBleCentralHandlerMessageData(string address)
            {
                DeviceAddress = address;
            }
        }

        /// <summary>
        /// The start and stop payloads carry no data. They exist so the type tests in
        /// HandlerReceivedMessage have a matching payload for these message codes.
        /// </summary>
        internal class StartScanBleCentralHandlerMessageData : AbstractBleCentralHandlerMessageData
        {
            public StartScanBleCentralHandlerMessageData() : base()
            {

            }
        }

        internal class StopScanBleCentralHandlerMessageData : AbstractBleCentralHandlerMessageData
        {
            public StopScanBleCentralHandlerMessageData() : base()
            {

            }
        }

        internal class BondWithPeripheralBleCentralHandlerMessageData : AbstractDeviceBleCentralHandlerMessageData
        {
            public BondWithPeripheralBleCentralHandlerMessageData(BluetoothDevice device) : base(device) { }
        }

        internal class ConnectToPeripheralBleCentralHandlerMessageData : AbstractDeviceBleCentralHandlerMessageData
        {
            public ConnectToPeripheralBleCentralHandlerMessageData(BluetoothDevice device) : base(device) { }
        }

        internal class DiscoverPeripheralServicesBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            public DiscoverPeripheralServicesBleCentralHandlerMessageData(BluetoothGatt gatt) : base(gatt) { }
        }

        /// <summary>
        /// Enable chooses between the indication value and the disable value written to the client
        /// configuration descriptor.
        /// </summary>
        internal class WriteCharacteristicNotificationsBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            internal BluetoothGattCharacteristic Characteristic { get; private set; }
            internal bool Enable { get; private set; }

            public WriteCharacteristicNotificationsBleCentralHandlerMessageData(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, bool enable) : base(gatt)
            {
                Characteristic = characteristic;
                Enable = enable;
            }
        }

        /// <summary>
        /// Holds one chunk of at most 20 bytes; WriteTransportData posts a new instance for each
        /// chunk.
        /// </summary>
        internal class WriteDataCharacteristicBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            internal BluetoothGattCharacteristic Characteristic { get; private set; }
            internal byte[] Data { get; private set; }

            public WriteDataCharacteristicBleCentralHandlerMessageData(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, byte[] data) : base(gatt)
            {
                Characteristic = characteristic;
                Data = data;
            }
        }

        internal class DisconnectFromPeripheralBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            public DisconnectFromPeripheralBleCentralHandlerMessageData(BluetoothGatt gatt) : base(gatt) { }
        }

        internal class DisposePeripheralBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            public DisposePeripheralBleCentralHandlerMessageData(BluetoothGatt gatt) : base(gatt) { }
        }

        /// <summary>
        /// The platform status is passed as an int and cast to NativeBleGattStatus, so the handler
        /// compares it against that enum's members.
        /// </summary>
        internal class ConnectionStateChangedBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            internal NativeBleGattStatus Status { get; private set; }
            /// <summary>
            /// Only ProfileState.Connected is treated as a connection; HandlerReceivedMessage
            /// routes every other state to DisconnectedPeripheral.
            /// </summary>
            internal ProfileState State { get; private set; }

            public ConnectionStateChangedBleCentralHandlerMessageData(BluetoothGatt gatt, int status, ProfileState state) : base(gatt)
            {
                Status = (NativeBleGattStatus)status;
                State = state;
            }
        }

        internal class ServicesDiscoveredBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            internal NativeBleGattStatus Status { get; private set; }

            public ServicesDiscoveredBleCentralHandlerMessageData(BluetoothGatt gatt, int status) : base(gatt)
            {
                Status = (NativeBleGattStatus)status;
            }
        }

        internal class CharacteristicWrittenBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            internal BluetoothGattCharacteristic Characteristic { get; private set; }
            internal NativeBleGattStatus Status { get; private set; }

            public CharacteristicWrittenBleCentralHandlerMessageData(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, int status) : base(gatt)
            {
                Characteristic = characteristic;
                Status = (NativeBleGattStatus)status;
            }
        }

        /// <summary>
        /// Data is read in the GATT callback rather than on the handler thread, and a null value is
        /// replaced there by an empty array.
        /// </summary>
        internal class CharacteristicChangedBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            internal BluetoothGattCharacteristic Characteristic { get; private set; }
            internal byte[] Data { get; private set; }

            public CharacteristicChangedBleCentralHandlerMessageData(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, byte[] data) : base(gatt)
            {
                Characteristic = characteristic;
                Data = data;
            }
        }

        internal class DescriptorWrittenBleCentralHandlerMessageData : AbstractGattBleCentralHandlerMessageData
        {
            internal BluetoothGattDescriptor Descriptor { get; private set; }
            internal NativeBleGattStatus Status { get; private set; }

            public DescriptorWrittenBleCentralHandlerMessageData(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, int status) : base(gatt)
            {
                Descriptor = descriptor;
                Status = (NativeBleGattStatus)status;
            }
        }
        #endregion
        
        #region Handler thread

        /// <summary>
        /// Message codes passed as Message.What, numbered from 0. HandleMessage casts the int back
        /// to this enum, so both sides share the numbering. The switch in HandlerReceivedMessage
        /// has no case for UNKNOWN, so that code does nothing.
        /// </summary>
        internal enum BleCentralHandlerMessage
        {
            CREATE_CURRENT_DEVICE = 0,
            START_SCAN,
            STOP_SCAN,
            BOND_WITH_PERIPHERAL,
            CONNECT_TO_PERIPHERAL,
            DISCOVER_PERIPHERAL_SERVICES,
            WRITE_CHARACTERISTIC_NOTIFICATIONS,
            WRITE_DATA_TO_PERIPHERAL,
            DISCONNECT_FROM_PERIPHERAL,
            DISPOSE_PERIPHERAL,
            PERIPHERAL_CONNECTION_STATE_CHANGED,
            PERIPHERAL_SERVICES_DISCOVERED,
            PERIPHERAL_CHARACTERISTIC_WRITTEN,
            PERIPHERAL_CHARACTERISTIC_CHANGED,
            PERIPHERAL_DESCRIPTOR_WRITTEN,
            UNKNOWN
        }

        /// <summary>
        /// Bridges the Android Handler to the transport, so every message processed on the handler
        /// thread ends up in HandlerReceivedMessage.
        /// </summary>
        private class BleCentralHandlerCallback : Java.Lang.Object, Handler.ICallback
        {
            private const string CALLBACK_DEBUG_TAG = "BleCentralHandlerCallback";

            private readonly AbstractNativeBleCentralTransport Transport;

            public BleCentralHandlerCallback(AbstractNativeBleCentralTransport transport) : base()
            {
                Transport = transport;
            }

            public bool HandleMessage(Message msg)
            {
                Logger.Developer(CALLBACK_DEBUG_TAG, $"HandleMessage msg: {msg}");
                // The as-cast yields null for a payload of some other type. Each switch case then
                // fails its type test, and the message is dropped without any action.
                Transport.HandlerReceivedMessage((BleCentralHandlerMessage)msg.What, (msg.Obj) as AbstractBleCentralHandlerMessageData);
                // Returning true tells the Handler that the message was consumed.
                return (true);
            }
        }
        /// <summary>
        /// Bound to the looper of the HandlerThread created in the constructor. Every message sent
        /// through SendMessageToHandler runs on that single thread, in queue order.
        /// </summary>
        private readonly Handler BleCentralHandler;
        #endregion

        #region Broadcast receiver
        /// <summary>
        /// Receives the system bond-state broadcast for any device. BondStateChanged narrows it
        /// down to the current device.
        /// </summary>
        private class BondStateChangeReceiver : BroadcastReceiver
        {
            private readonly AbstractNativeBleCentralTransport Transport;

            public BondStateChangeReceiver(AbstractNativeBleCentralTransport transport) : base()
            {
                Transport = transport;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var action = intent?.Action;
                if((intent != null) && (action == BluetoothDevice.ActionBondStateChanged))
                {
                    BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // A missing extra reads as Bond.None, which BondStateChanged handles like a
                    // failed bond.
                    Bond bondState = (Bond)intent.GetIntExtra(BluetoothDevice.ExtraBondState, (int)Bond.None);
                    
                    Transport.BondStateChanged(device, bondState);
                }
            }
        }
        #endregion

        #region Gatt callback (consultations from remote)

        /// <summary>
        /// Each override drops an event that has no gatt (or no characteristic or descriptor) and
        /// otherwise posts it to the handler. None of them touches transport state on the
        /// platform's callback thread.
        /// </summary>
        private class BleCentralGattCallback : BluetoothGattCallback
        {
            private const string CALLBACK_DEBUG_TAG = "BleCentralGattCallback";

            private readonly AbstractNativeBleCentralTransport Transport;

            public BleCentralGattCallback(AbstractNativeBleCentralTransport transport) : base()
            {
                Transport = transport;
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                Logger.Developer(CALLBACK_DEBUG_TAG, "OnConnectionStateChange");
                base.OnConnectionStateChange(gatt, status, newState);

                if(gatt == null)
                {
                    Logger.Warn(DEBUG_TAG, "OnConnectionStateChange without gatt! Aborting!");
                    return;
                }

                // The GattStatus is widened to int here and cast to NativeBleGattStatus in the
                // payload constructor.
                Transport.SendMessageToHandler(BleCentralHandlerMessage.PERIPHERAL_CONNECTION_STATE_CHANGED, 
                                               new ConnectionStateChangedBleCentralHandlerMessageData(gatt, (int)status, newState));
            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                Logger.Developer(CALLBACK_DEBUG_TAG, "OnServicesDiscovered");
                base.OnServicesDiscovered(gatt, status);

                if (gatt == null)
                {
                    Logger.Warn(DEBUG_TAG, "OnServicesDiscovered without gatt! Aborting!");
                    return;
                }

                Transport.SendMessageToHandler(BleCentralHandlerMessage.PERIPHERAL_SERVICES_DISCOVERED, 
                                               new ServicesDiscoveredBleCentralHandlerMessageData(gatt, (int)status));
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                Logger.Developer(CALLBACK_DEBUG_TAG, "OnCharacteristicChanged");
                base.OnCharacteristicChanged(gatt, characteristic);

                if ((gatt == null) || (characteristic == null))
                {
                    Logger.Warn(DEBUG_TAG, $"OnCharacteristicChanged without either gatt is null = {gatt == null} - or characteristic = {characteristic == null}!! Aborting!");
                    return;
                }

                // The value is read now, in the callback, and a null value becomes an empty array,
                // so DataReceived always gets a byte array.
                Transport.SendMessageToHandler(BleCentralHandlerMessage.PERIPHERAL_CHARACTERISTIC_CHANGED,
                                               new CharacteristicChangedBleCentralHandlerMessageData(gatt, characteristic, characteristic.GetValue() ?? new byte[0]));
            }

            public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                Logger.Developer(CALLBACK_DEBUG_TAG, "OnCharacteristicWrite");
                base.OnCharacteristicWrite(gatt, characteristic, status);
                if ((gatt == null) || (characteristic == null))
                {
                    Logger.Warn(DEBUG_TAG, $"OnCharacteristicWrite without either gatt is null = {gatt == null} - or characteristic = {characteristic == null}!! Aborting!");
                    return;
                }

                // Posted whatever the status, so WroteCharacteristicValue also releases the
                // waiting writer after a failed write.
                Transport.SendMessageToHandler(BleCentralHandlerMessage.PERIPHERAL_CHARACTERISTIC_WRITTEN,
                                               new CharacteristicWrittenBleCentralHandlerMessageData(gatt, characteristic, (int)status));
            }

            public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
            {
                Logger.Developer(CALLBACK_DEBUG_TAG, "OnDescriptorWrite");
                base.OnDescriptorWrite(gatt, descriptor, status);

                if ((gatt == null) || (descriptor == null))
                {
                    Logger.Warn(DEBUG_TAG, $"OnDescriptorWrite without either gatt is null = {gatt == null} - or descriptor = {descriptor == null}!! Aborting!");
                    return;
                }

                Transport.SendMessageToHandler(BleCentralHandlerMessage.PERIPHERAL_DESCRIPTOR_WRITTEN,
                                               new DescriptorWrittenBleCentralHandlerMessageData(gatt, descriptor, (int)status));
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Without an address (empty or whitespace) the connection attempt first scans for a
        /// peripheral with the service.
        /// </summary>
        public string RemoteDeviceAddress { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
        /// <summary>
        /// Seconds that BondToPeripheral waits for a bond broadcast. With the default of 30, an
        /// unanswered bond request fails the attempt after 30 s.
        /// </summary>
        public int EnforcedBondingTimeoutSeconds { get; set; } = 30;

        /// <summary>
        /// One AutoResetEvent per kind of request. Each is reset before or just after its request
        /// is posted and is set by the handler or a callback. An AutoResetEvent releases a single
        /// waiter and then resets itself.
        /// </summary>
        private readonly AutoResetEvent CreateCurrentDeviceFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent StartScanFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent StopScanFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent PeripheralDiscoveryFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent ConnectionFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent BondingFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent ServiceDiscoveryFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent WriteDescriptorFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent WriteCharacteristicFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent DisconnectionFinished = new AutoResetEvent(false);
        private readonly AutoResetEvent DisposePeripheralFinished = new AutoResetEvent(false);

        /// <summary>
        /// Identifies the client configuration descriptor of the protocol characteristic. Writing
        /// to that descriptor is what makes the peripheral start sending indications.
        /// </summary>
        private static readonly Java.Util.UUID BLE_CLIENT_CONFIG_CHARACTERISTIC_UUID = Java.Util.UUID.FromString(BluetoothUuids.BLE_CLIENT_CONFIG_CHARACTERISTIC);

        /// <summary>
        /// Creates the handler thread before any request can be posted. If no looper is available,
        /// construction fails with InvalidOperationException.
        /// </summary>
        protected AbstractNativeBleCentralTransport() : base()
        {
            Logger.Debug(DEBUG_TAG, "Constructor...");

            Logger.Debug(DEBUG_TAG, "Setting up handler-thread construct...");
            HandlerThread handlerThread = new HandlerThread($"BleCentralTransportHandlerTread");
            // The thread has to be started before its Looper is read. A null looper means there is
            // nothing to bind the handler to.
            handlerThread.Start();
            if(handlerThread.Looper == null)
            {
                throw new InvalidOperationException("Looper"); 
            }

            BleCentralHandler = new Handler(handlerThread.Looper, new BleCentralHandlerCallback(this));
        }

        public override SessionTransportType TransportType => SessionTransportType.NativeBle;
        /// <summary>
        /// WaitForValidConnection looks these up after service discovery. If the peripheral lacks
        /// the service or the characteristic, the attempt fails.
        /// </summary>
        public Java.Util.UUID ServiceUUID { get; set; }
        public Java.Util.UUID ProtocolCharacteristicUUID { get; set; }

        /// <summary>
        /// When true, WaitForValidConnection requires the device to end up Bonded before it
        /// connects.
        /// </summary>
        public bool EnforceBondedConnection { get; set; }

        /// <summary>
        /// Callable from any thread. ObtainMessage stores the enum value as What and the payload as
        /// Obj, and SendToTarget queues the message on the handler's looper. The call returns
        /// before the message is processed.
        /// </summary>
        internal void SendMessageToHandler(BleCentralHandlerMessage message, AbstractBleCentralHandlerMessageData data)
        {
            Logger.Developer(DEBUG_TAG, $"Sending message {message} (with data = {data}) to handler...");

            var handlerMessage = BleCentralHandler.ObtainMessage((int)message, data);
            handlerMessage.SendToTarget();
        }

        #region Helper
        /// <summary>
        /// Runs one full connection attempt and returns true only once indications are enabled on
        /// the protocol characteristic. It finds the device by address or scan, optionally bonds,
        /// connects, discovers services, looks up the characteristic and writes its descriptor.
        /// Each step waits on its own event. A failure returns false without tearing down what was
        /// already set up; Cleanup does that.
        /// </summary>
        private async Task<bool> WaitForValidConnection(TimeoutGuard timeoutGuard)
        {
            Logger.Debug(DEBUG_TAG, "Waiting for valid connection");
            // Cleared first so that the Connected check after ConnectToPeripheral reflects only
            // this attempt.
            Connected = false;

            // Clearing these fields first means every attempt starts from the address, or from a
            // scan. A device left over from scanning or an earlier session is never reused.
            CurrentDevice = null;
            ProtocolCharacteristic = null;

            // Without an address (a peer phone) the peripheral is found by a scan for the service.
            if (string.IsNullOrWhiteSpace(RemoteDeviceAddress))
            {
                await ScanAndWaitForPeripheral(timeoutGuard);
            }
            else if (CurrentDevice == null)
            {
                await CreateBluetoothDevice(RemoteDeviceAddress);
            }

            // CreateBluetoothDevice can return before the handler sets CurrentDevice, for example
            // after its 1 s timeout, and a scan can end without a device. That is why this checks
            // the field itself rather than the method's result.
            if (timeoutGuard.HasTimedout() || CurrentDevice == null)
            {
                Logger.Warn(DEBUG_TAG, $"Aborting since we timedout = {timeoutGuard.HasTimedout()} or Device was null = {CurrentDevice == null}");
                return false;
            }

            Logger.Debug(DEBUG_TAG, "Connect!");
            Logger.Debug(DEBUG_TAG, "...device's type: " + CurrentDevice.Type.ToString());
            Logger.Debug(DEBUG_TAG, "...device's CoD: " + CurrentDevice.BluetoothClass?.ToString());
            Logger.Debug(DEBUG_TAG, $"Bonded connection required = {EnforceBondedConnection}");

            // Bonding happens before the GATT connection, and a device that does not end up Bonded
            // fails the attempt.
            if (EnforceBondedConnection && !await BondToPeripheral(CurrentDevice)) 
            { 
                return (false);
            }

            Logger.Debug(DEBUG_TAG, "Proceed with connection attempt!");
            // Inside ConnectToPeripheral, a previous gatt is disconnected and disposed before a
            // new one is opened.
            var couldConnect = await ConnectToPeripheral(CurrentDevice, timeoutGuard);
            if (couldConnect == false)
            {
                Logger.Debug(DEBUG_TAG, "Could not initiate Gatt characteristics!!!!!");
                return false;
            }

            Logger.Debug(DEBUG_TAG, "Connection attempt done (connected = " + Connected + ")");
            // ConnectToPeripheral returning true means ConnectionFinished fired. A later
            // disconnect event can still have cleared Connected, and CurrentGatt exists only once
            // the handler has run ConnectGatt.
            if((Connected == false) || (CurrentGatt == null))
            {
                Logger.Debug(DEBUG_TAG, "... but we're NOT connected... abort!");
                return false;
            }

            //We need to discover the services here!
            await DiscoverServices(CurrentGatt);
            
            // DiscoverServices returns even after its timeout, so this lookup is what decides
            // whether discovery produced the needed service.
            var service = CurrentGatt.GetService(ServiceUUID);

            if(service == null)
            {
                Logger.Warn(DEBUG_TAG, "No GattService found, Connection not possible.");
                return false;
            }
            Logger.Debug(DEBUG_TAG, "Connected device service found: " + service);

            // A null characteristic fails the attempt. WriteTransportData and DataReceived then
            // stay inactive, since both require this field.
            ProtocolCharacteristic = service.GetCharacteristic(ProtocolCharacteristicUUID);
            if (ProtocolCharacteristic == null)
            {
                Logger.Warn(DEBUG_TAG, "No ProtocolCharacteristic found, Connection not possible.");
                return false;
            }
            Logger.Debug(DEBUG_TAG, "Protocol charateristic also identified!");

            WriteDescriptorFinished.Reset();
            SendMessageToHandler(BleCentralHandlerMessage.WRITE_CHARACTERISTIC_NOTIFICATIONS,
                                 new WriteCharacteristicNotificationsBleCentralHandlerMessageData(CurrentGatt, 
                                                                                                  ProtocolCharacteristic, 
                                                                                                  true));

            // The event is reset before the request is posted, so an immediate OnDescriptorWrite
            // is still seen. If no matching descriptor write is signalled within 5 s, the attempt
            // fails.
            bool descriptorwrite_timedout = await Task.Run(delegate ()
            {
                return (!WriteDescriptorFinished.WaitOne(TimeSpan.FromMilliseconds(5000)));
            });

            // When the descriptor is missing, the handler clears Connected without signalling, so
            // that case ends here as a 5 s timeout.
            if (descriptorwrite_timedout)
            {
                Logger.Debug(DEBUG_TAG, "Descriptor write did timeout!");
                return false;
            }
            // The method returns Connected rather than true, so a disconnect reported during the
            // descriptor write still turns a completed setup into false.
            Logger.Debug(DEBUG_TAG, "Descriptor write finished!");

            //We are not forced anymore
            ForceScan = false;
            
            //Ok we are Connected!
            return Connected;
        }

        /// <summary>
        /// Posts the discovery request, then waits up to 5 s for DiscoveredServices to set the
        /// event. The outcome only changes the log line; the caller checks the gatt's services
        /// itself.
        /// </summary>
        private async Task DiscoverServices(BluetoothGatt bluetoothGatt)
        {
            SendMessageToHandler(BleCentralHandlerMessage.DISCOVER_PERIPHERAL_SERVICES, new DiscoverPeripheralServicesBleCentralHandlerMessageData(bluetoothGatt));

            bool servicediscovery_timedout = await Task.Run(delegate ()
            {
                ServiceDiscoveryFinished.Reset();
                return (!ServiceDiscoveryFinished.WaitOne(TimeSpan.FromSeconds(5)));
            });

            if (servicediscovery_timedout)
            {
                Logger.Debug(DEBUG_TAG, "Discovery of services finished (timeout)!");
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "Discovery of services finished (signalled)!");
            }

            // Services is read straight from the gatt; a null list is only logged here and leaves
            // the caller's lookup to fail.
            if(bluetoothGatt.Services != null)
            {
                Logger.Debug(DEBUG_TAG, $"Found " + bluetoothGatt.Services.Count + " services...");

                foreach(var service in bluetoothGatt.Services)
                {
                    Logger.Debug(DEBUG_TAG, "--> " + service.Uuid);
                }
            }
            else
            {
                Logger.Warn(DEBUG_TAG, "Services are null!");
            }
        }

        /// <summary>
        /// Starts a scan, then waits for as long as the guard has left until OnDiscoveredDevice or
        /// Cancel sets PeripheralDiscoveryFinished. The result says whether the event fired, not
        /// whether a device was found. A cancel sets the event while CurrentDevice is still null,
        /// which is why the caller checks the field.
        /// </summary>
        private async Task<bool> ScanAndWaitForPeripheral(TimeoutGuard timeoutGuard)
        {
            Logger.Debug(DEBUG_TAG, "Find the peripheral");
            bool startScanOk = await StartScanning();

            if (startScanOk == false)
            {
                Logger.Debug(DEBUG_TAG, "Start scan failed!");
                return (false);
            }
              
            Logger.Debug(DEBUG_TAG, "Awaiting discovery of peripheral... timeout = " + timeoutGuard.RemainingUntilTimeout());
            bool timedout = await Task.Run(delegate ()
            {
                PeripheralDiscoveryFinished.Reset();
                return (!PeripheralDiscoveryFinished.WaitOne(timeoutGuard.RemainingUntilTimeout()));
            });

            if (timedout == true)
            {
                // On timeout the scan is stopped here. On a hit, OnDiscoveredDevice has already
                // stopped it.
                Logger.Debug(DEBUG_TAG, "No peripheral discovered in due time, stopping scan...");
                await StopScanning();

                timeoutGuard.Reinitialize();
                return false;
            }

            Logger.Debug(DEBUG_TAG, "Peripheral discovered");
            timeoutGuard.Reinitialize();
            return (true);
        }

        /// <summary>
        /// Passes the address through CreateConnectableBluetoothAddress and checks the result with
        /// the platform's CheckBluetoothAddress. That check accepts only upper-case hex pairs
        /// separated by colons, 17 characters in all. The handler then creates CurrentDevice.
        /// Returns false on an empty or rejected address, or when the handler takes longer than 1
        /// s.
        /// </summary>
        private async Task<bool> CreateBluetoothDevice(string remoteDeviceAddress)
        {
            if (string.IsNullOrWhiteSpace(remoteDeviceAddress))
            {
                Logger.Warn(DEBUG_TAG, "No remote adress provided");
                return false;
            }

            Logger.Info(DEBUG_TAG, $"Creating device for direct connection using address: {remoteDeviceAddress}");

            remoteDeviceAddress = BluetoothHelpers.CreateConnectableBluetoothAddress(remoteDeviceAddress);

            if (!BluetoothAdapter.CheckBluetoothAddress(remoteDeviceAddress))
            {
                Logger.Warn(DEBUG_TAG, $"Invalid bluetooth address: {remoteDeviceAddress}");
                return (false);
            }

            SendMessageToHandler(BleCentralHandlerMessage.CREATE_CURRENT_DEVICE, new CreateCurrentDevicerBleCentralHandlerMessageData(remoteDeviceAddress));

            // GetRemoteDevice runs on the handler thread, and this waits at most one second for
            // CreateCurrentDeviceFinished.
            bool initiate_timedout = await Task.Run(delegate ()
            {
                CreateCurrentDeviceFinished.Reset();
                return (!CreateCurrentDeviceFinished.WaitOne(TimeSpan.FromMilliseconds(1000)));
            });

            if (initiate_timedout == true)
            {
                Logger.Debug(DEBUG_TAG, "Create CurrentDevice did timeout!");
                return (false);
            }
            
            return (true);
        }

        /// <summary>
        /// Returns true only when CurrentDevice is Bonded at the end. State None posts a bond
        /// request and waits, state Bonding just waits, and state Bonded skips the wait. The wait
        /// ends on a Bonded or None broadcast; a None broadcast also clears CurrentDevice, which
        /// makes the final check fail.
        /// </summary>
        private async Task<bool> BondToPeripheral(BluetoothDevice bluetoothDeviceToBond)
        {
            Bond getBondState = bluetoothDeviceToBond.BondState;
            Logger.Debug(DEBUG_TAG, "... device's current bond-state: " + getBondState);
            if (getBondState == Bond.None)
            {
                Logger.Debug(DEBUG_TAG, "Not bonded -- attempt to bond!");

                SendMessageToHandler(BleCentralHandlerMessage.BOND_WITH_PERIPHERAL, new BondWithPeripheralBleCentralHandlerMessageData(bluetoothDeviceToBond));

                // After a bond request the state is treated as Bonding, so the wait below still
                // runs. A device that is already Bonded skips the wait.
                getBondState = Bond.Bonding;
            }

            if (getBondState == Bond.Bonding)
            {
                Logger.Debug(DEBUG_TAG, "Bonding in progress -- await completion...");

                bool bondwait_timedout = await Task.Run(delegate ()
                {
                    BondingFinished.Reset();
                    // Only a bond in progress waits here, since an already bonded device gets
                    // no new broadcast.
                    return (!BondingFinished.WaitOne(TimeSpan.FromSeconds(EnforcedBondingTimeoutSeconds)));
                });

                if (bondwait_timedout)
                {
                    Logger.Debug(DEBUG_TAG, "Bonding timed out...!");
                }
                else
                {
                    Logger.Debug(DEBUG_TAG, "Bonding finished (was signalled)!");
                }
            }

            // Checks CurrentDevice rather than the argument because a failed bond clears that
            // field. A timeout leaves the device in Bonding, which fails here too.
            if ((CurrentDevice == null) || (CurrentDevice.BondState != Bond.Bonded))
            {
                Logger.Warn(DEBUG_TAG, "Bonding failed... Connection not possible.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Acts only when the base accepts the cancel and a scan is running. It then stops the scan
        /// in the background and releases the scan wait, and Cancel returns without awaiting that
        /// work.
        /// </summary>
        public override bool Cancel()
        {
            bool result = base.Cancel();
            if (result == true)
            {   
                //We need to abort any search for peripherals here!
                if (isScanning == true)
                {
                    // Setting PeripheralDiscoveryFinished after the stop makes
                    // ScanAndWaitForPeripheral return early. CurrentDevice is still null at that
                    // point, so WaitForValidConnection aborts.
                    Task.Run(async delegate ()
                    {
                        //Stop
                        await StopScanning();

                        //Abort current attempt
                        PeripheralDiscoveryFinished.Set();
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Resets the event before posting, so a fast reply from the handler is not lost. The
        /// result is isScanning read after the wait, so even after a 1 s timeout it is true if the
        /// handler has since started the scan.
        /// </summary>
        private async Task<bool> StartScanning()
        {
            Logger.Debug(DEBUG_TAG, "Start scan request!");
            StartScanFinished.Reset();
            SendMessageToHandler(BleCentralHandlerMessage.START_SCAN, new StartScanBleCentralHandlerMessageData());

            bool scanstart_timedout = await Task.Run(delegate ()
            {
                return (!StartScanFinished.WaitOne(TimeSpan.FromMilliseconds(1000)));
            });

            if (scanstart_timedout)
            {
                Logger.Debug(DEBUG_TAG, "Start scan did timeout!");
            }
            return (isScanning);
        }

        /// <summary>
        /// Returns false if the handler does not answer within 1 s. Otherwise it waits a further
        /// 500 ms and then reports whether scanning has stopped. OnStopScanning does nothing when
        /// no scan runs, so repeated stops from discovery, Cancel and Cleanup only log.
        /// </summary>
        private async Task<bool> StopScanning()
        {
            Logger.Debug(DEBUG_TAG, "Stop scan requested!");

            StopScanFinished.Reset();
            SendMessageToHandler(BleCentralHandlerMessage.STOP_SCAN, new StopScanBleCentralHandlerMessageData());

            bool scanstop_timedout = await Task.Run(delegate ()
            {
                return (!StopScanFinished.WaitOne(TimeSpan.FromSeconds(1)));
            });

            if (scanstop_timedout)
            {
                Logger.Debug(DEBUG_TAG, "Stop scan timeout!");
                return false;
            }

            await Task.Delay(500);

            return (!isScanning);
        }

        /// <summary>
        /// Any existing gatt is first disconnected and disposed. The wait then races
        /// ConnectionFinished (index 0) against DisconnectionFinished (index 1). WaitAny returns 0
        /// only when a successful connection came first; a disconnect, a non-connected state or the
        /// guard's timeout all give false.
        /// </summary>
        private async Task<bool> ConnectToPeripheral(BluetoothDevice device, TimeoutGuard timeoutGuard)
        {
            if(CurrentGatt != null)
            {
                Logger.Debug(DEBUG_TAG, "Disco Currentgatt!");
                await DisconnectFromPeripheral(CurrentGatt, true);
            }

            SendMessageToHandler(BleCentralHandlerMessage.CONNECT_TO_PERIPHERAL, new ConnectToPeripheralBleCentralHandlerMessageData(device));

            Logger.Debug(DEBUG_TAG, "Await connect (or disconnet)!!");
            var ConnectionWaitHandles = new WaitHandle[]{ ConnectionFinished, DisconnectionFinished };
            return await Task.Run(delegate()
            {
                DisconnectionFinished.Reset();
                ConnectionFinished.Reset();

                return (0 == WaitHandle.WaitAny(ConnectionWaitHandles, timeoutGuard.RemainingUntilTimeout()));
            });
        }

        /// <summary>
        /// Disconnects and disposes the given gatt, then clears CurrentDevice and CurrentGatt, and
        /// always returns true. With force, the handler is asked to disconnect. Without it, the
        /// code only waits up to 40 s for the peer's disconnect event.
        /// </summary>
        private async Task<bool> DisconnectFromPeripheral(BluetoothGatt gatt, bool force)
        {
            // If the transport is already not connected, the 40 s wait is skipped, because
            // DisconnectedPeripheral clears Connected when the link drops.
            bool Disconnected = !Connected;

            if (force)
            {
                Logger.Debug(DEBUG_TAG, "Doing a forced disconnection");
                SendMessageToHandler(BleCentralHandlerMessage.DISCONNECT_FROM_PERIPHERAL, 
                    new DisconnectFromPeripheralBleCentralHandlerMessageData(gatt));
            }

            if (!Disconnected && await Task.Run(delegate ()
            {
                Logger.Debug(DEBUG_TAG, "Waiting for disconnection...");
                return DisconnectionFinished.WaitOne(TimeSpan.FromSeconds(40));
            }))
            {
                Logger.Debug(DEBUG_TAG, "Disconnected (signalled)!");
            }
            else if (Disconnected)
            {
                Logger.Debug(DEBUG_TAG, "Disconnection from lock was already performed");
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "Disconnected timeout");
            }

            //Send message to handler
            SendMessageToHandler(BleCentralHandlerMessage.DISPOSE_PERIPHERAL,
                new DisposePeripheralBleCentralHandlerMessageData(gatt));
            
            // Disposal is requested only after the disconnect wait, and CurrentGatt is cleared
            // only after disposal, because OnDisposePeripheral closes the gatt only while it still
            // equals CurrentGatt.
            bool dispose_timedout = await Task.Run(delegate ()
            {
                //Wait for it to be disposed
                DisposePeripheralFinished.Reset();
                return (!DisposePeripheralFinished.WaitOne(TimeSpan.FromMilliseconds(2000)));
            });

            if (dispose_timedout)
            {
                Logger.Debug(DEBUG_TAG, "Dispose did timeout!");
            }

            CurrentDevice = null;
            CurrentGatt = null;
            return true;
        }
        #endregion

        /// <summary>
        /// Resolves the adapter and registers the bond receiver only when they are missing, so
        /// later attempts in the same session reuse them. The connection itself is attempted on
        /// every call, with a fresh guard built from the timeout.
        /// </summary>
        protected override async Task<bool> SetupTransport(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Setting up transport!");

            //Use timeguard for simpler handling
            TimeoutGuard timeoutGuard = new TimeoutGuard(timeout);

            #region Bluettooth adapter

            if (BluetoothAdapter == null)
            {
                BluetoothAdapter = BluetoothAdapter.DefaultAdapter;

                if (BluetoothAdapter == null)
                {
                    Logger.Warn(DEBUG_TAG, "No default adapter found! Thats bad- failed");
                    return false;
                }

                //Actually perform the adaper specific setup
                SetupAdapter(BluetoothAdapter);
            }

            #endregion

            if (Receiver == null)
            {
                Logger.Debug(DEBUG_TAG, "Settings up BondStateChangeReceiver");
                Receiver = new BondStateChangeReceiver(this);

                var filter = new IntentFilter(BluetoothDevice.ActionBondStateChanged);
                // Registered on the application context, the receiver stays active until Cleanup
                // unregisters it.
                Application.Context.RegisterReceiver(Receiver, filter);
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "BondStateChangeReceiver already exists, skipping setup. This is ok for first ConnectionAttempt for a session");
            }

            return await WaitForValidConnection(timeoutGuard);
        }

        /// <summary>
        /// Sends the data as sequential characteristic writes and waits up to 3 s for each write
        /// callback before sending the next. For example, 45 bytes go out as 20, 20 and 5 bytes at
        /// offsets 0, 20 and 40. A timeout on any chunk returns false, with the earlier chunks
        /// already sent. Empty data writes nothing and returns true while connected.
        /// </summary>
        protected override async Task<bool> WriteTransportData(byte[] data)
        {
            Logger.Debug(DEBUG_TAG, "Writing data: " + ByteHelper.ByteArrayToString(data).MaskWithStars() + ", Length: " + data.Length);

            if ((CurrentGatt != null) && (ProtocolCharacteristic != null) && Connected)
            {
                int offset = 0;
                int nbrOfBytesWritten = 0;

                //Multiple packages if data is bigger than a certain size
                while (nbrOfBytesWritten < data.Length)
                {
                    // The chunk takes whatever remains, capped at 20, so only the final chunk can
                    // be shorter.
                    int chunkSize = data.Length - offset;
                    if (chunkSize > MAX_PROTOCOL_CHARACTERISTIC_WRITE_CHUNK_SIZE)
                    {
                        chunkSize = MAX_PROTOCOL_CHARACTERISTIC_WRITE_CHUNK_SIZE;
                    }
                    byte[] Chunk = new byte[chunkSize];
                    System.Array.Copy(data, offset, Chunk, 0, chunkSize);

                    offset += chunkSize;

                    var message = new WriteDataCharacteristicBleCentralHandlerMessageData(CurrentGatt, ProtocolCharacteristic, Chunk);

                    //Send the writedata-request to the looper
                    WriteCharacteristicFinished.Reset();
                    // The event was reset before posting, so a write callback that arrives before
                    // the wait begins still counts.
                    SendMessageToHandler(BleCentralHandlerMessage.WRITE_DATA_TO_PERIPHERAL, message);

                    bool timed_out = await Task.Run(delegate ()
                    {
                        return (!WriteCharacteristicFinished.WaitOne(TimeSpan.FromSeconds(3)));
                    });

                    if (timed_out == true)
                    {
                        Logger.Debug(DEBUG_TAG, "Write characteristic finished (timeout)!");
                        return false;
                    }

                    nbrOfBytesWritten += chunkSize;
                    Logger.Developer(DEBUG_TAG, "Write characteristic finished (signalled) BytesWritten: " + nbrOfBytesWritten + "/" + data.Length);
                }
            }
            else
            {
                Logger.Warn(DEBUG_TAG, $"Unable to write to Transport. CurrentGatt exists: {CurrentGatt != null}, ProtocolCharateristic exists: {ProtocolCharacteristic != null}, Is connected: {Connected}");
                return false;
            }
            return (true);
        }

        /// <summary>
        /// Runs the base cleanup, stops any scan, disconnects the gatt (forced only when asked),
        /// unregisters the receiver and clears the connection fields. Resetting the events
        /// afterwards keeps a signal left over from this session from ending a wait in the next
        /// one.
        /// </summary>
        public override async Task<bool> Cleanup(bool forced = false)
        {
            Logger.Debug(DEBUG_TAG, "Cleaning up transport (force disco = " + forced + ")");

            await base.Cleanup(forced);

            await StopScanning();

            if (CurrentGatt != null)
            {
                // Without force this waits up to 40 s for the peripheral to drop the link, if the
                // transport still counts as connected.
                await DisconnectFromPeripheral(CurrentGatt, forced);
            }
            else
            {
                //We have a problem!
                Logger.Warn(DEBUG_TAG, "Gatt null during dispose!");
            }

            if (Receiver != null)
            {
                Application.Context.UnregisterReceiver(Receiver);
                Receiver = null;
            }

            CurrentGatt = null;
            CurrentDevice = null;
            ProtocolCharacteristic = null;
            PeripheralDiscoveryFinished.Reset();
            BondingFinished.Reset();
            ConnectionFinished.Reset();
            ServiceDiscoveryFinished.Reset();
            WriteDescriptorFinished.Reset();
            WriteCharacteristicFinished.Reset();
            DisconnectionFinished.Reset();
            DisposePeripheralFinished.Reset();

            return true;
        }

        /// <summary>
        /// Empty when no device is selected; otherwise the result of GetValue on the current
        /// device's address.
        /// </summary>
        public override string GetRemoteAddress()
        {
            if (CurrentDevice == null)
            {
                return string.Empty;
            }

            return (CurrentDevice.Address).GetValue();
        }
        
        /// <summary>
        /// Callback for the pairing device using java calls
        /// </summary>
        /// <param name="device"></param>
        /// <param name="bondState"></param>
        internal void BondStateChanged(BluetoothDevice device, Bond bondState)
        {
            Logger.Debug(DEBUG_TAG, $"Received ActionBondStateChanged. State " + bondState);

            // Runs on the thread that delivers the broadcast, not on the handler. Broadcasts for
            // other devices, and any broadcast while no device is selected, are ignored.
            if((CurrentDevice == null) || (CurrentDevice.Equals(device) == false))
            {
                Logger.Debug(DEBUG_TAG, "Ignored -- not our current device");
                return;
            }

            if (bondState == Bond.Bonded)
            {
                Logger.Debug(DEBUG_TAG, "Bonding successful!");
                BondingFinished.Set();
            }
            else if (bondState == Bond.None)
            {
                Logger.Debug(DEBUG_TAG, "Bonding failed!");
                // Clearing CurrentDevice before the signal makes BondToPeripheral's final check
                // fail, so a rejected bond ends the attempt at once instead of after the timeout.
                CurrentDevice = null;
                BondingFinished.Set();
            }
            else
            {
                // Bonding means pairing is still in progress, so the wait in BondToPeripheral
                // continues.
                Logger.Debug(DEBUG_TAG, "Unhandled bond-state... ignore");
            }
        }

        /// <summary>
        /// Dispatches every handler message on the handler thread, and each case acts only when the
        /// payload has the matching type. An exception is logged instead of escaping the Handler
        /// callback, so the looper goes on with later messages.
        /// </summary>
        internal void HandlerReceivedMessage(BleCentralHandlerMessage message, AbstractBleCentralHandlerMessageData data)
        {
            Logger.Developer(DEBUG_TAG, $"Received BLE central handler message: {message} (data = {data})");
            try
            {
                switch (message)
                {
                    case BleCentralHandlerMessage.CREATE_CURRENT_DEVICE:
                        if (data is CreateCurrentDevicerBleCentralHandlerMessageData createCurrentDevicerBleCentralHandlerMessageData)
                        {
                            // GetRemoteDevice returns a device object for any valid address, even
                            // one that no scan has seen.
                            CurrentDevice = BluetoothAdapter.GetRemoteDevice(createCurrentDevicerBleCentralHandlerMessageData.DeviceAddress);
                            CreateCurrentDeviceFinished.Set();
                        }
                        break;
                    case BleCentralHandlerMessage.START_SCAN:
                        if (data is StartScanBleCentralHandlerMessageData _startScanBleCentralHandlerMessageData)
                        {
                            OnStartScanning();
                        }
                        break;
                    case BleCentralHandlerMessage.STOP_SCAN:
                        if (data is StopScanBleCentralHandlerMessageData _stopScanBleCentralHandlerMessageData)
                        {
                            OnStopScanning();
                        }
                        break;
                    case BleCentralHandlerMessage.BOND_WITH_PERIPHERAL:
                        if (data is BondWithPeripheralBleCentralHandlerMessageData bondWithPeripheralBleCentralHandlerMessageData)
                        {
                            if (!CreateBond(bondWithPeripheralBleCentralHandlerMessageData.Device))
                            {
                                Logger.Debug(DEBUG_TAG, "Failed initiating bonding!");
                            }
                        }
                        break;
                    case BleCentralHandlerMessage.CONNECT_TO_PERIPHERAL:
                        if (data is ConnectToPeripheralBleCentralHandlerMessageData connectToPeripheralBleCentralHandlerMessageData)
                        {
                            // ConnectGatt returns before the link is up; the outcome arrives later
                            // through the callback as PERIPHERAL_CONNECTION_STATE_CHANGED.
                            // CurrentGatt is replaced here even when the result is null.
                            CurrentGatt = ConnectGatt(connectToPeripheralBleCentralHandlerMessageData.Device, new BleCentralGattCallback(this));
                            Logger.Debug(DEBUG_TAG, $"Connection attempt returned. Got Gatt: {CurrentGatt != null}");
                        }
                        break;
                    case BleCentralHandlerMessage.DISCOVER_PERIPHERAL_SERVICES:
                        if (data is DiscoverPeripheralServicesBleCentralHandlerMessageData discoverPeripheralServicesBleCentralHandlerMessageData)
                        {
                            // A false result is only logged, so the waiting DiscoverServices ends
                            // on its 5 s timeout unless a discovery callback still arrives.
                            bool discoverServicesOk = discoverPeripheralServicesBleCentralHandlerMessageData.Gatt.DiscoverServices();
                            if (discoverServicesOk == false)
                            {
                                Logger.Debug(DEBUG_TAG, "CurrentGatt.DiscoverServices() NOT OK!!!!!!!");
                            }
                        }
                        break;
                    case BleCentralHandlerMessage.WRITE_CHARACTERISTIC_NOTIFICATIONS:
                        if (data is WriteCharacteristicNotificationsBleCentralHandlerMessageData writeCharacteristicNotificationsBleCentralHandlerMessageData)
                        {
                            OnWriteCharacteristicNotifcations(writeCharacteristicNotificationsBleCentralHandlerMessageData);
                        }
                        break;
                    case BleCentralHandlerMessage.WRITE_DATA_TO_PERIPHERAL:
                        if (data is WriteDataCharacteristicBleCentralHandlerMessageData writeDataCharacteristicBleCentralHandlerMessageData)
                        {
                            var gatt = writeDataCharacteristicBleCentralHandlerMessageData.Gatt;
                            var characteristic = writeDataCharacteristicBleCentralHandlerMessageData.Characteristic;
                            var dataToWrite = writeDataCharacteristicBleCentralHandlerMessageData.Data;

                            // Returning here leaves WriteCharacteristicFinished unset, so the
                            // writer times out after 3 s.
                            if ((gatt == null) || (characteristic == null))
                                return;

                            if (!characteristic.SetValue(dataToWrite))
                            {
                                Logger.Debug(DEBUG_TAG, "characteristic.SetValue() NOT OK !!!!!!!!!!!!!!");
                            }

                            // A false return is only logged. Completion is signalled only by the
                            // later OnCharacteristicWrite callback.
                            if (!gatt.WriteCharacteristic(characteristic))
                            {
                                Logger.Debug(DEBUG_TAG, "gatt.WriteCharacteristic() NOT OK !!!!!!!!!!!!!!");
                            }
                        }
                        break;
                    case BleCentralHandlerMessage.DISCONNECT_FROM_PERIPHERAL:
                        if (data is DisconnectFromPeripheralBleCentralHandlerMessageData disconnectFromPeripheralBleCentralHandlerMessageData)
                        {
                            OnDiscconectFromPeripheral(disconnectFromPeripheralBleCentralHandlerMessageData);
                        }
                        break;
                    case BleCentralHandlerMessage.DISPOSE_PERIPHERAL:
                        if (data is DisposePeripheralBleCentralHandlerMessageData disposePeripheralBleCentralHandlerMessageData)
                        {
                            OnDisposePeripheral(disposePeripheralBleCentralHandlerMessageData);
                        }
                        break;
                    case BleCentralHandlerMessage.PERIPHERAL_CONNECTION_STATE_CHANGED:
                        if (data is ConnectionStateChangedBleCentralHandlerMessageData connectionStateChangedBleCentralHandlerMessageData)
                        {
                            Logger.Debug(DEBUG_TAG, "Connection state changed; " + connectionStateChangedBleCentralHandlerMessageData.State);
                            // Only the Connected state counts as a connection; every other state
                            // goes to DisconnectedPeripheral, including the intermediate ones.
                            switch (connectionStateChangedBleCentralHandlerMessageData.State)
                            {
                                case ProfileState.Connected:
                                    ConnectedPeripheral(connectionStateChangedBleCentralHandlerMessageData.Gatt, connectionStateChangedBleCentralHandlerMessageData.Status);
                                    break;
                                default:
                                    DisconnectedPeripheral(connectionStateChangedBleCentralHandlerMessageData.Gatt, connectionStateChangedBleCentralHandlerMessageData.Status);
                                    break;
                            }
                        }
                        break;
                    case BleCentralHandlerMessage.PERIPHERAL_SERVICES_DISCOVERED:
                        if (data is ServicesDiscoveredBleCentralHandlerMessageData servicesDiscoveredBleCentralHandlerMessageData)
                        {
                            DiscoveredServices(servicesDiscoveredBleCentralHandlerMessageData.Gatt, servicesDiscoveredBleCentralHandlerMessageData.Status);
                        }
                        break;
                    case BleCentralHandlerMessage.PERIPHERAL_CHARACTERISTIC_WRITTEN:
                        if (data is CharacteristicWrittenBleCentralHandlerMessageData characteristicWrittenBleCentralHandlerMessageData)
                        {
                            WroteCharacteristicValue(characteristicWrittenBleCentralHandlerMessageData.Gatt, characteristicWrittenBleCentralHandlerMessageData.Characteristic, characteristicWrittenBleCentralHandlerMessageData.Status);
                        }
                        break;
                    case BleCentralHandlerMessage.PERIPHERAL_CHARACTERISTIC_CHANGED:
                        if (data is CharacteristicChangedBleCentralHandlerMessageData characteristicChangedBleCentralHandlerMessageData)
                        {
                            DataReceived(characteristicChangedBleCentralHandlerMessageData.Gatt, characteristicChangedBleCentralHandlerMessageData.Characteristic, characteristicChangedBleCentralHandlerMessageData.Data);
                        }
                        break;
                    case BleCentralHandlerMessage.PERIPHERAL_DESCRIPTOR_WRITTEN:
                        if (data is DescriptorWrittenBleCentralHandlerMessageData descriptorWrittenBleCentralHandlerMessageData)
                        {
                            WroteDescriptorValue(descriptorWrittenBleCentralHandlerMessageData.Gatt, descriptorWrittenBleCentralHandlerMessageData.Descriptor, descriptorWrittenBleCentralHandlerMessageData.Status);
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Something died trying to process the handler message: {ex}", ex);
            }
        }

        /// <summary>
        /// Enables or disables indications in two steps: the local SetCharacteristicNotification
        /// registration, then a write of the client configuration descriptor, which the peripheral
        /// acts on. WroteDescriptorValue reports completion. Enabling writes the indication value,
        /// not the notification value.
        /// </summary>
        private void OnWriteCharacteristicNotifcations(WriteCharacteristicNotificationsBleCentralHandlerMessageData messageData)
        {
            BluetoothGatt gatt = messageData.Gatt;
            BluetoothGattCharacteristic characteristic = messageData.Characteristic;
            bool enable = messageData.Enable;

            byte[] writeValue = enable ? BluetoothGattDescriptor.EnableIndicationValue.ToArray() : BluetoothGattDescriptor.DisableNotificationValue.ToArray();

            gatt.SetCharacteristicNotification(characteristic, enable);

            // Blocks the handler thread for 100 ms between the two steps, which also delays every
            // message queued behind this one.
            System.Threading.Thread.Sleep(100);

            // This is the key to support lock notifications
            BluetoothGattDescriptor descriptor = characteristic.GetDescriptor(BLE_CLIENT_CONFIG_CHARACTERISTIC_UUID);
            if (descriptor == null)
            {
                Logger.Warn(DEBUG_TAG, "No client conf descriptor found -- strange!");
                // Without the descriptor no write is issued, so WriteDescriptorFinished stays
                // unset and the caller times out after 5 s. Clearing Connected also makes
                // WriteTransportData refuse writes.
                Connected = false;
                return;
            }

            descriptor.SetValue(writeValue);
            gatt.WriteDescriptor(descriptor);
        }

        /// <summary>
        /// Only the current gatt is actually disconnected, and for it DisconnectionFinished is set
        /// later by DisconnectedPeripheral when the state callback arrives. For any other gatt the
        /// waiter is released at once.
        /// </summary>
        private void OnDiscconectFromPeripheral(DisconnectFromPeripheralBleCentralHandlerMessageData messageData)
        {
            var gatt = messageData.Gatt;
            if (gatt != CurrentGatt)
            {
                DisconnectionFinished.Set();
                return;
            }

            Logger.Debug(DEBUG_TAG, "Request disconnect from looper");
            gatt.Disconnect();
        }
        /// <summary>
        /// For the current gatt, disconnects, waits 1 s on the handler thread, then disposes the
        /// device wrapper and closes and disposes the gatt. DisposePeripheralFinished is set in
        /// both branches. The 1 s sleep uses half of the caller's 2 s wait.
        /// </summary>
        private void OnDisposePeripheral(DisposePeripheralBleCentralHandlerMessageData messageData)
        {
            BluetoothGatt gatt = messageData.Gatt;
            if (gatt != CurrentGatt)
            {
                DisposePeripheralFinished.Set();
                return;
            }

            Logger.Debug(DEBUG_TAG, "Disposing GATT from looper");
            gatt.Disconnect();

            System.Threading.Thread.Sleep(1000);

            if (gatt.Device != null)
            {
                gatt.Device.Dispose();
            }
            gatt.Close();
            gatt.Dispose();

            DisposePeripheralFinished.Set();
        }

        /// <summary>
        /// Starts the subclass scan only when none is running and sets isScanning after the call.
        /// StartScanFinished is signalled in both cases, so a repeated start returns true at once.
        /// </summary>
        void OnStartScanning()
        {
            var alreadyScanning = isScanning;

            if (alreadyScanning == true)
            {
                Logger.Debug(DEBUG_TAG, "Discovery already started, nothing to start.");
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "Kicking scan for peripherals!");
                StartScanning(BluetoothAdapter);

                isScanning = true;
            }

            StartScanFinished.Set();
        }

        /// <summary>
        /// Stops only a running scan and always signals, so StopScanning gets an answer even when
        /// nothing was scanning.
        /// </summary>
        void OnStopScanning()
        {
            var alreadyScanning = isScanning;

            if (alreadyScanning == true)
            {
                Logger.Debug(DEBUG_TAG, "Kicking stop scan for peripherals!");
                StopScanning(BluetoothAdapter);

                isScanning = false;
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "No discovery started, nothing to stop.");
            }

            StopScanFinished.Set();
        }

        /// <summary>
        /// Called by subclasses from their scan callback. A device matches when its advertised name
        /// equals SerialNumber exactly, so a null name never matches a non-null serial; without a
        /// serial number (a peer phone) any device the scan's service filter lets through matches.
        /// </summary>
        protected async Task OnDiscoveredDevice(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            Logger.Debug(DEBUG_TAG, $"OnDiscoveredPeripheral for device '{device.Name}' and we are looking for '{SerialNumber}'. \n Rssi : {rssi} ScanRecord : {scanRecord}");

            if (string.IsNullOrEmpty(SerialNumber) || device.Name == SerialNumber)
            {
                Logger.Debug(DEBUG_TAG, "It's the peripheral we're looking for!");
                // The scan is stopped before CurrentDevice is set and the waiter released, so
                // ScanAndWaitForPeripheral sees the device when it wakes.
                await StopScanning();

                CurrentDevice = device;

                PeripheralDiscoveryFinished.Set();
            }
        }

        #region Gatt event handlers
        /// <summary>
        /// Only SUCCESS marks the transport connected and releases ConnectToPeripheral. ERROR sets
        /// ForceScan and records a tracking event, and any other status records one with its code.
        /// In neither of those cases is an event set, so the connect wait runs until a disconnect
        /// or until the guard expires.
        /// </summary>
        internal void ConnectedPeripheral(BluetoothGatt gatt, NativeBleGattStatus status)
        {
            Logger.Debug(DEBUG_TAG, "ConnectedPeripheral: " + gatt.Device?.Name + "(Status = " + status + ")");

            if (status == NativeBleGattStatus.SUCCESS)
            {
                Connected = true;

                ConnectionFinished.Set();
            }
            else if (status == NativeBleGattStatus.ERROR)
            {
                Logger.Warn(DEBUG_TAG, "(Status = 133) GATT_ERROR, setting flag ForceScan");

                ForceScan = true;
                OnTrackAppCenterEvent("Gatt133 Detected", new Dictionary<string, string>() { { "ProfileState", nameof(ProfileState.Connected) } });
            }
            else
            {
                OnTrackAppCenterEvent("Unhandled GattError Detected", new Dictionary<string, string>() { { "ProfileState", nameof(ProfileState.Connected) }, {"ErrorCode", status.ToString() } });
            }
        }

        /// <summary>
        /// Runs for every state other than Connected. DisconnectionFinished is set whatever the
        /// status, which ends both the connect wait and the disconnect wait. TransportDisconnected
        /// is raised only on a change from connected, so repeated disconnect events notify once.
        /// </summary>
        private void DisconnectedPeripheral(BluetoothGatt gatt, NativeBleGattStatus status)
        {
            Logger.Debug(DEBUG_TAG, $"DisconnectedPeripheral for gatt {gatt} (Status = {status})");

            if (status == NativeBleGattStatus.FAILURE)
            {
                Logger.Debug(DEBUG_TAG, "(Status = Failure , aborting ");
            }
            else if (status == NativeBleGattStatus.ERROR)
            {
                Logger.Warn(DEBUG_TAG, "(Status = 133) GATT_ERROR, setting flag ForceScan");
                ForceScan = true;
                OnTrackAppCenterEvent("Gatt133 Detected", new Dictionary<string, string>() { { "ProfileState", nameof(ProfileState.Disconnected) } });
            }
            else if (status != NativeBleGattStatus.SUCCESS)
            {
                OnTrackAppCenterEvent("Unhandled GattError Detected", new Dictionary<string, string>() { { "ProfileState", nameof(ProfileState.Disconnected) }, { "ErrorCode", status.ToString() } });
            }

            DisconnectionFinished.Set();

            if (Connected == true)
            {
                Connected = false;
                TransportDisconnected();
            }
        }

        /// <summary>
        /// Releases DiscoverServices regardless of the status or which gatt reported it.
        /// </summary>
        internal void DiscoveredServices(BluetoothGatt gatt, NativeBleGattStatus status)
        {
            Logger.Developer(DEBUG_TAG, $"DiscoveredServices for gatt {gatt} (Status = {status})");
            ServiceDiscoveryFinished.Set();
        }

        /// <summary>
        /// Forwards only data from the current gatt's protocol characteristic; indications from any
        /// other gatt or characteristic are dropped.
        /// </summary>
        internal void DataReceived(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, byte[] dataReceived)
        {
            Logger.Developer(DEBUG_TAG, "DataReceived for characteristic: " + characteristic);

            if (gatt.Equals(CurrentGatt) && characteristic.Equals(ProtocolCharacteristic))
            {
                Logger.Developer(DEBUG_TAG, "Extracted value/data (" + dataReceived.Length + ") data: " +
                    ByteHelper.ByteArrayToString(dataReceived).MaskWithStars() + ", which is feed to my event-handle right now...");

                ReceivedTransportData(dataReceived);
            }
        }

        /// <summary>
        /// Signals only for a descriptor of the protocol characteristic on the current gatt. The
        /// status is logged but not checked, so a failed write still counts as completed.
        /// </summary>
        internal void WroteDescriptorValue(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, NativeBleGattStatus status)
        {
            Logger.Developer(DEBUG_TAG, "WroteDescriptorValue for descriptor: " + descriptor + ", (Status = " + status + ")");

            if (gatt.Equals(CurrentGatt) && (descriptor.Characteristic == ProtocolCharacteristic) && (descriptor.Characteristic != null))
            {
                WriteDescriptorFinished.Set();
            }
        }

        /// <summary>
        /// Releases the writer for any characteristic and any status; WriteTransportData only
        /// checks that a callback arrived within 3 s.
        /// </summary>
        private void WroteCharacteristicValue(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, NativeBleGattStatus status)
        {
            Logger.Developer(DEBUG_TAG, $"WroteCharacteristicValue for gatt {gatt} and characteristic {characteristic} (Status = {status})");
            WriteCharacteristicFinished.Set();
        }
        #endregion
    }
}
