/*
 * Runs an Android BLE peripheral that hosts a GATT server with one primary service and an optional
 * protocol characteristic, and moves session bytes over it. SetupTransport builds the server,
 * starts advertising through the subclass's StartAdvertising override, then waits until a central
 * connects and enables notifications or indications through the CCCD. Binder-thread GATT callbacks
 * are posted by the nested callback class onto the main looper, where they update the shared
 * connection state and set AutoResetEvents that the async methods wait on from pool threads.
 * WriteTransportData splits outgoing data into 20-byte chunks, one notification each, and incoming
 * characteristic writes go to ReceivedTransportData. Cleanup stops advertising, waits for or
 * forces disconnection, then tears the server down.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Java.Util;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using Application = Android.App.Application;
using System.Threading;

namespace RalriTra.Transports
{
    /// <summary>
    /// Subclasses supply only the advertising start and stop; the GATT server, connection tracking
    /// and data chunking live here.
    /// </summary>
    public abstract class
        AbstractNativeBlePeripheralTransport : AbstractSessionTransport
    {
        private const string DEBUG_TAG = nameof(AbstractNativeBlePeripheralTransport);

        private readonly BluetoothManager BluetoothManager;
        private readonly BluetoothAdapter BluetoothAdapter;
        /// <summary>
        /// Server, service and protocol characteristic are created together by
        /// SetupGattServerService and cleared together by CleanupGattServerService; the
        /// characteristic stays null when no ProtocolCharacteristicUUID is set, and writes then
        /// fail.
        /// </summary>
        private BluetoothGattServer GattServer;
        private BluetoothGattService GattService;
        private BluetoothGattCharacteristic ProtocolCharateristic;
        private static readonly UUID CLIENT_CHARACTERISTIC_CONFIG_UUID = UUID.FromString(BluetoothUuids.BLE_CLIENT_CONFIG_CHARACTERISTIC);
        private static readonly UUID CHARACTERISTIC_USER_DESCRIPTION_UUID = UUID.FromString(BluetoothUuids.BLE_USER_DESCRIPTION_CHARACTERISTIC);

        public override SessionTransportType TransportType => SessionTransportType.Ble;

        /// <summary>
        /// Must be set before SetupTransport; a default UUID makes setup return false.
        /// </summary>
        public UUID ServiceUUID { get; set; }
        public UUID ProtocolCharacteristicUUID { get; set; }
        public int ManufacturerId { get; set; } = 0xFFFF;
        public byte[] ManufacturerData { get; set; } = new byte[0];

        /// <summary>
        /// The connected central, set by ConnectedCentral and cleared by DisconnectedCentral or
        /// Cleanup; it is the target of notifications and of CancelConnection.
        /// </summary>
        private BluetoothDevice CurrentDevice;
        /// <summary>
        /// Guards the abstract start and stop calls, so each runs once per change of state however
        /// often the wrappers are called.
        /// </summary>
        private bool IsAdvertising;
        /// <summary>
        /// Set by ConnectedCentral on a successful connection and awaited during setup; an
        /// AutoResetEvent lets only one wait consume each signal.
        /// </summary>
        private readonly AutoResetEvent ConnectionFinished = new AutoResetEvent(false);
        /// <summary>
        /// Set by ValidateDescriptor when a central enables notifications or indications; setup
        /// success depends on this signal.
        /// </summary>
        private readonly AutoResetEvent EnableNotificationsFinished = new AutoResetEvent(false);
        /// <summary>
        /// Set by NotificationSent; WriteTransportData waits on it once per chunk.
        /// </summary>
        private readonly AutoResetEvent NotifyCharacteristicFinished = new AutoResetEvent(false);
        /// <summary>
        /// Set by DisconnectedCentral; Cleanup waits on it up to 40 seconds.
        /// </summary>
        private readonly AutoResetEvent DisconnectionFinished = new AutoResetEvent(false);

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected AbstractNativeBlePeripheralTransport()
        {
            Logger.Debug(DEBUG_TAG, "Init Bluetooth");

            // The manager is needed to open the GATT server; when the cast yields null,
            // SetupTransport refuses to start.
            BluetoothManager = (BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService);
            BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
        }

        /// <summary>
        /// Gets the mandatory Client Characteristic Configuration Descriptor for client enable notif/indications
        /// </summary>
        private BluetoothGattDescriptor GetClientCharacteristicConfigurationDescriptor()
        {
            // Readable and writable so a central can read the current state and write a new
            // subscription value.
            var descriptor = new BluetoothGattDescriptor(CLIENT_CHARACTERISTIC_CONFIG_UUID, GattDescriptorPermission.Read | GattDescriptorPermission.Write);
            // Starting at the disable value makes WriteTransportData send notifications rather
            // than indications until a central writes the enable-indication value.
            descriptor.SetValue(BluetoothGattDescriptor.DisableNotificationValue.ToArray());
            return descriptor;
        }

        /// <summary>
        /// OPTIONAL Adds a human-readable description for a Characteristic
        /// </summary>
        private BluetoothGattDescriptor GetCharacteristicUserDescriptionDescriptor(string description)
        {
            var descriptor = new BluetoothGattDescriptor(CHARACTERISTIC_USER_DESCRIPTION_UUID, GattDescriptorPermission.Read | GattDescriptorPermission.Write);
            // The string is stored as UTF-8 bytes and returned verbatim by DescriptorReadRequest.
            descriptor.SetValue(System.Text.Encoding.UTF8.GetBytes(description));
            return descriptor;
        }

        /// <summary>
        /// Removes the service before closing the server and nulls every GATT reference, so later
        /// callbacks and writes see null and bail out; calling it when nothing is set up only
        /// clears the characteristic.
        /// </summary>
        private void CleanupGattServerService()
        {
            Logger.Debug(DEBUG_TAG, "Cleaning up GATT server service");
            if (GattServer != null)
            {
                if (GattService != null)
                {
                    Logger.Debug(DEBUG_TAG, "Remove old/existing GATT service...");
                    GattServer.RemoveService(GattService);
                    GattService.Dispose();
                    GattService = null;
                }

                // Close releases the server's registration with the stack; Dispose then frees the
                // managed wrapper.
                GattServer.Close();
                GattServer.Dispose();
                GattServer = null;
            }
            ProtocolCharateristic = null;
        }

        /// <summary>
        /// Inits and setups the GATT server service
        /// </summary>
        private bool SetupGattServerService(BluetoothManager bluetoothManager)
        {
            // Returns true only when both the server and the service were created; the caller
            // treats false as a setup failure.
            Logger.Debug(DEBUG_TAG, "Setting up GATT server service");

            // Tearing down first means a repeated setup never leaves an earlier server registered
            // alongside the new one.
            CleanupGattServerService();

            // The callback holds this transport so every GATT event is routed back to the private
            // handlers below.
            GattServer = bluetoothManager.OpenGattServer(Application.Context, new RenritoGattServerCallback(this));

            if (ServiceUUID == default)
            {
                Logger.Warn(DEBUG_TAG, $"Invalid or missing Service UUID");
                return false;
            }

            if (GattServer == null)
            {
                Logger.Warn(DEBUG_TAG, $"Missing GattServer!");
                return false;
            }

            Logger.Warn(DEBUG_TAG, $"Setting up Service UUID: {ServiceUUID}");
            GattService = new BluetoothGattService(ServiceUUID, GattServiceType.Primary);

            if (ProtocolCharacteristicUUID != default)
            {
                Logger.Warn(DEBUG_TAG, $"Setting up Protocol UUID: {ProtocolCharacteristicUUID}");
                // Indicate, Notify and Write are all advertised. ValidateDescriptor reads these
                // flags back, so changing them changes which CCCD values are accepted;
                // WriteTransportData sends indications or notifications as the CCCD value asks.
                ProtocolCharateristic = new BluetoothGattCharacteristic(ProtocolCharacteristicUUID,
                    GattProperty.Indicate | GattProperty.Notify | GattProperty.Write,
                    GattPermission.Read | GattPermission.Write);
                // The CCCD is added first because WriteTransportData and DescriptorWriteRequest
                // look it up by its UUID to learn the subscription state.
                ProtocolCharateristic.AddDescriptor(GetClientCharacteristicConfigurationDescriptor());
                ProtocolCharateristic.AddDescriptor(GetCharacteristicUserDescriptionDescriptor("Hello world"));
                GattService.AddCharacteristic(ProtocolCharateristic);
            }
            else
            {
                Logger.Info(DEBUG_TAG, $"Missing Protocol characteristic UUID! No serial protocol will ever be able to run on this one...");
            }

            // The service is registered whether or not the protocol characteristic was added.
            GattServer.AddService(GattService);
            return true;
        }

        /// <summary>
        /// Called only through the private wrappers, which check for an adapter and for the
        /// IsAdvertising flag first.
        /// </summary>
        protected abstract void StartAdvertising(BluetoothAdapter adapter);
        protected abstract void StopAdvertising(BluetoothAdapter adapter);

        /// <summary>
        /// Both waits run on pool threads, because the events are set by handlers posted to the
        /// main looper; blocking that thread would keep them from ever running.
        /// </summary>
        private async Task<bool> WaitForValidConnection(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Waiting for central to find and connect...");

            // Finish the connection setup in the GATT callbacks
            Logger.Debug(DEBUG_TAG, "Advertise and let a central find us...");
            // ConnectionFinished has already been reset at the end of Cleanup, while
            // EnableNotificationsFinished is reset only here.
            EnableNotificationsFinished.Reset();
            ConnectionFinished.Reset();
            StartAdvertising();

            Logger.Debug(DEBUG_TAG, $"Awaiting connection from central... timeout = {timeout}");
            // Each of the two waits may take up to the full timeout, so a 15-second timeout can
            // keep setup running up to 30 seconds.
            await Task.Run(() =>
            {
                return !ConnectionFinished.WaitOne(timeout);
            });

            Logger.Debug(DEBUG_TAG, $"Awaiting notif/indicate enabled on protocol charateristic");
            // Both events are reset before advertising starts, so a connection or CCCD write that
            // lands before its wait begins is still seen.
            bool notificationWaitTimedOut = await Task.Run(() =>
            {
                return !EnableNotificationsFinished.WaitOne(timeout);
            });

            Logger.Debug(DEBUG_TAG, $"Setup of transport complete!");
            // Setup succeeds only once a central has enabled notifications or indications through
            // the CCCD.
            return !notificationWaitTimedOut;
        }

        /// <inheritdoc />
        protected override Task<bool> SetupTransport(TimeSpan timeout)
        {
            // The returned task completes false at once on a missing manager or failed server
            // setup; otherwise it completes when the connection wait ends.
            Logger.Debug(DEBUG_TAG, "Setting up transport!");

            if (BluetoothManager == null)
            {
                Logger.Warn(DEBUG_TAG, $"No bluetooth manager, unable to do anything!");
                return Task.FromResult(false);
            }

            if (!SetupGattServerService(BluetoothManager))
            {
                Logger.Warn(DEBUG_TAG, $"Failed setting up GATT server service!");
                return Task.FromResult(false);
            }

            // Advertising started inside this wait keeps running after a central connects; only
            // Cleanup stops it.
            return WaitForValidConnection(timeout);
        }

        /// <inheritdoc />
        protected override async Task<bool> WriteTransportData(byte[] data)
        {
            // The hex rendering of the payload is masked before logging; only the length is shown
            // in the clear.
            Logger.Debug(DEBUG_TAG, $"Writing data: {ByteHelper.ByteArrayToString(data).MaskWithStars()}, Length: {data.Length}");

            // Writes need an active connection plus a built server and characteristic; otherwise
            // nothing is sent and false is returned.
            if (Connected == false || ProtocolCharateristic == null || GattServer == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to write to Transport. Connected: {Connected}, ProtocolCharateristic exists: {ProtocolCharateristic != null}, Gattserver exists: {GattServer != null}");
                return false;
            }

            // bytesWritten tracks how far chunking has read; bytesNotified advances only once a
            // chunk's send is confirmed, and it alone decides when the loop ends.
            int bytesWritten = 0;
            int bytesNotified = 0;

            // Each notification carries at most 20 bytes, so 45 bytes go out as chunks of 20, 20
            // and 5, with one confirmation awaited after each.
            const int txLength = 20;

            // Chunks go out as indications only when the central enabled indications through the
            // CCCD; otherwise they go out as notifications.
            BluetoothGattDescriptor cccd = ProtocolCharateristic.GetDescriptor(CLIENT_CHARACTERISTIC_CONFIG_UUID);
            // The enable-indication value is copied out of its Java collection so Arrays.Equals
            // can compare it byte for byte with the stored CCCD value; a null descriptor or value
            // selects notifications.
            bool supportsIndicateNotifications = cccd != null && cccd.GetValue() != null && Arrays.Equals(System.Linq.Enumerable.ToArray(BluetoothGattDescriptor.EnableIndicationValue), cccd.GetValue());
            Logger.Debug(DEBUG_TAG, $"supportsIndicateNotifications: {supportsIndicateNotifications}");

            while (bytesNotified < data.Length)
            {
                // The last chunk takes whatever remains: with 45 bytes and 40 written, count is 5.
                int count = data.Length - bytesWritten;
                if (count > txLength)
                {
                    count = txLength;
                }
                byte[] chunk = new byte[count];
                System.Array.Copy(data, bytesWritten, chunk, 0, count);
                bytesWritten += count;

                // A failed SetValue or NotifyCharacteristicChanged is only logged; the chunk's
                // fate is then decided by whether NotificationSent arrives within the wait below.
                if (!ProtocolCharateristic.SetValue(chunk))
                {
                    Logger.Warn(DEBUG_TAG, $"FAILED writing chunk of data to charatersitic");
                }

                // The reset comes before the send so that a confirmation from an earlier chunk
                // cannot end this chunk's wait early.
                NotifyCharacteristicFinished.Reset();
                if (!GattServer.NotifyCharacteristicChanged(CurrentDevice, ProtocolCharateristic, supportsIndicateNotifications))
                {
                    Logger.Warn(DEBUG_TAG, $"FAILED notifying change to remote device");
                }

                // Wait for the send to complete
                bool didTimeout = await Task.Run(() =>
                {
                    // Reset happens before NotifyCharacteristicChanged is called, so a
                    // NotificationSent posted before this wait begins is still seen.
                    return !NotifyCharacteristicFinished.WaitOne(TimeSpan.FromSeconds(3));
                });

                // A chunk unconfirmed after 3 seconds aborts the whole write with false; chunks
                // already sent are not taken back.
                if (didTimeout)
                {
                    Logger.Debug(DEBUG_TAG, $"Notify characteristic finished (timeout)!");
                    return false;
                }
                else
                {
                    // Only a confirmed chunk counts, so bytesNotified reaches data.Length only
                    // after every chunk was signalled.
                    bytesNotified += count;
                    Logger.Debug(DEBUG_TAG, $"Notify characteristic finished (signalled) BytesNotified: {bytesNotified}/{data.Length}");
                }
            }

            // Empty data skips the loop entirely and reports success without sending anything.
            return true;
        }

        /// <inheritdoc />
        public override async Task<bool> Cleanup(bool forced = false)
        {
            Logger.Debug(DEBUG_TAG, $"Cleaning up transport (force disco = {forced})");

            // The base cleanup runs first, before advertising stops or the device is released.
            await base.Cleanup(forced);

            // Goes through the guarded wrapper, so it is harmless when advertising never started.
            StopAdvertising();

            // Connection state is read once here, so the later branches act on the state as it was
            // at the start of cleanup.
            bool Disconnected = !Connected;

            if (!Disconnected)
            {
                // Without forced, a connected central is left to disconnect by itself within the
                // 40-second wait below.
                if (forced && GattServer != null)
                {
                    Logger.Debug(DEBUG_TAG, $"Doing a forced disconnection");
                    GattServer.CancelConnection(CurrentDevice);
                }
            }

            // The disconnection wait happens only when a connection was seen at the start; when
            // the 40 seconds pass without DisconnectedCentral firing, the timeout is just logged
            // and cleanup carries on.
            if (!Disconnected && await Task.Run(() =>
            {
                Logger.Debug(DEBUG_TAG, $"Waiting for disconnection...");
                return DisconnectionFinished.WaitOne(TimeSpan.FromSeconds(40));
            }))
            {
                Logger.Debug(DEBUG_TAG, $"Disconnected (signalled)!");
            }
            else if (Disconnected)
            {
                Logger.Debug(DEBUG_TAG, $"Disconnection was already performed");
            }
            else
            {
                Logger.Debug(DEBUG_TAG, $"Disconnected timeout");
            }

            // A device still set here means no disconnection handler cleared it, so the connection
            // is cancelled again; the one-second delay lets the cancel go out before the device
            // wrapper is disposed.
            if (CurrentDevice != null && GattServer != null)
            {
                GattServer.CancelConnection(CurrentDevice);
                await Task.Delay(1000);
                CurrentDevice.Dispose();
            }

            // The server is closed only after the device handling above, because CancelConnection
            // needs the open server.
            CleanupGattServerService();

            // Reset so a later setup cannot be released by a signal left over from this session;
            // this method always reports true.
            CurrentDevice = null;
            ConnectionFinished.Reset();
            NotifyCharacteristicFinished.Reset();
            DisconnectionFinished.Reset();

            return true;
        }

        /// <inheritdoc />
        public override string GetRemoteAddress()
        {
            // With no central connected, an empty string is returned instead of null.
            if (CurrentDevice == null)
            {
                return string.Empty;
            }
            else
            {
                return CurrentDevice.Address.GetValue();
            }
        }

        /// <summary>
        /// Without an adapter nothing is advertised and IsAdvertising stays false, so setup will
        /// just wait out its timeouts.
        /// </summary>
        private void StartAdvertising()
        {
            Logger.Debug(DEBUG_TAG, "Start advertise request!");

            if (BluetoothAdapter == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to start scan, since we have no BT-adapter!");
                return;
            }

            // The flag is set before the subclass call, so a second request while advertising is
            // ignored.
            if (!IsAdvertising)
            {
                IsAdvertising = true;

                Logger.Debug(DEBUG_TAG, $"Kicking advertise as peripheral!");
                StartAdvertising(BluetoothAdapter);
            }
        }

        /// <summary>
        /// Mirrors StartAdvertising; the flag is cleared first, so the subclass stop runs only
        /// after a matching start.
        /// </summary>
        private void StopAdvertising()
        {
            Logger.Debug(DEBUG_TAG, "Stop advertise requested!");

            if (BluetoothAdapter == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to stop scan, since we have no BT-adapter!");
                return;
            }
            
            if (IsAdvertising)
            {
                IsAdvertising = false;
                StopAdvertising(BluetoothAdapter);
            }
        }

        /// <summary>
        /// Runs on the main looper; a failed status leaves CurrentDevice, Connected and
        /// ConnectionFinished untouched, so the setup wait simply continues.
        /// </summary>
        internal void ConnectedCentral(BluetoothDevice device, GattStatus status)
        {
            Logger.Debug(DEBUG_TAG, $"ConnectedCentral: {device.Name}(Status = {status})");

            // The device is stored before the event is set, so code released by the event sees the
            // central to write to.
            if (status == GattStatus.Success)
            {
                CurrentDevice = device;
                Logger.Debug(DEBUG_TAG, $"--> Successfully connected device: {device.Name}, addr: {device.Address}");
                Connected = true;
                ConnectionFinished.Set();
            }
            else
            {
                Logger.Warn(DEBUG_TAG, $"Failed connect; {status}");
            }
        }

        /// <summary>
        /// Runs for every state other than Connected, so intermediate states also count as a
        /// disconnection; the device may be null.
        /// </summary>
        private void DisconnectedCentral(BluetoothDevice device, GattStatus status)
        {
            Logger.Debug(DEBUG_TAG, $"DisconnectedCentral: {device?.Name}(Status = {status})");
            
            // The event is set before the state is cleared, so a waiting Cleanup may resume while
            // Connected is still briefly true.
            DisconnectionFinished.Set();
            Connected = false;
            CurrentDevice = null;
        }

        /// <summary>
        /// Answers reads from the characteristic's current value; reads are served only as a whole.
        /// </summary>
        private void CharacteristicReadRequest(BluetoothDevice device, int requestId, int offset, BluetoothGattCharacteristic characteristic)
        {
            Logger.Debug(DEBUG_TAG, $"CharacteristicReadRequest (dev:{device}, offset:{offset})");

            if (GattServer == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to send response since GattServer is null!");
                return;
            }

            // Any non-zero offset gets InvalidOffset with an empty payload, so a long read in
            // several parts is refused.
            if (offset != 0)
            {
                GattServer.SendResponse(device, requestId, GattStatus.InvalidOffset, offset, new byte[0]);
            }
            else
            {
                // A characteristic with no value is answered with an empty array rather than null.
                GattServer.SendResponse(device, requestId, GattStatus.Success, offset, characteristic.GetValue() ?? new byte[0]);
            }
        }

        /// <summary>
        /// Confirmation of the last notification, whatever its status, releases the chunk wait in
        /// WriteTransportData; a failed status still counts as sent.
        /// </summary>
        private void NotificationSent(BluetoothDevice device, GattStatus status)
        {
            Logger.Debug(DEBUG_TAG, $"NotificationSent (dev:{device}, status:{status})");
            NotifyCharacteristicFinished.Set();
        }

        /// <summary>
        /// Incoming protocol data; the callback layer has already turned a null value into an empty
        /// array.
        /// </summary>
        private void CharacteristicWriteRequest(BluetoothDevice device, int requestId, BluetoothGattCharacteristic characteristic, bool preparedWrite, bool responseNeeded, int offset, byte[] value)
        {
            Logger.Debug(DEBUG_TAG, $"CharacteristicWriteRequest for device '{device}'. \n characteristic : {characteristic} preparedWrite : {preparedWrite} offset : {offset}");
            Logger.Debug(DEBUG_TAG, $"Extracted value/data ({value.Length}) data: {ByteHelper.ByteArrayToString(value).MaskWithStars()}, which is feed to my event-handle right now...");

            // Every write's bytes are passed up as they arrive, whatever the offset or prepared
            // flag, and before any response is sent.
            ReceivedTransportData(value);

            // A success response goes out only when the central asked for one; a write without
            // response gets no reply.
            if (responseNeeded)
            {
                if (GattServer == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to send response since GattServer is null!");
                    return;
                }

                // The response carries no echo of the written data.
                GattServer.SendResponse(device, requestId, GattStatus.Success, 0, new byte[0]);
            }
        }

        /// <summary>
        /// Same offset rule as characteristic reads: only offset 0 returns the descriptor's value,
        /// or empty when it is null.
        /// </summary>
        private void DescriptorReadRequest(BluetoothDevice device, int requestId, int offset, BluetoothGattDescriptor descriptor)
        {
            Logger.Debug(DEBUG_TAG, $"DescriptorReadRequest (dev:{device})");

            if (GattServer == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to send response since GattServer is null!");
                return;
            }

            if (offset != 0)
            {
                GattServer.SendResponse(device, requestId, GattStatus.InvalidOffset, offset, new byte[0]);
            }
            else
            {
                GattServer.SendResponse(device, requestId, GattStatus.Success, offset, descriptor.GetValue() ?? new byte[0]);
            }
        }

        /// <summary>
        /// Writes to the CCCD are checked and may be refused; writes to any other descriptor are
        /// stored verbatim and reported as success.
        /// </summary>
        private void DescriptorWriteRequest(BluetoothDevice device, int requestId, BluetoothGattDescriptor descriptor, bool preparedWrite, bool responseNeeded, int offset, byte[] value)
        {
            Logger.Debug(DEBUG_TAG, $"DescriptorWriteRequest for device '{device}'. \n preparedWrite : {preparedWrite} offset : {offset}");

            // Returning here sends no response at all, even when one was requested.
            if (descriptor == null)
            {
                Logger.Warn(DEBUG_TAG, $"Unable to write request since Descriptor is null!");
                return;
            }

            GattStatus gattStatus = GattStatus.Success;
            // Matching is by UUID, so the CCCD of any characteristic in the service is checked
            // this way.
            if (CLIENT_CHARACTERISTIC_CONFIG_UUID != null && CLIENT_CHARACTERISTIC_CONFIG_UUID.Equals(descriptor.Uuid))
            {
                BluetoothGattCharacteristic characteristic = descriptor.Characteristic;
                if (characteristic == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to write request since characteristic is null!");
                    return;
                }
                // The check decides both the reply status and whether the value is stored; a
                // refused value leaves the old CCCD value in place.
                gattStatus = ValidateDescriptor(descriptor, characteristic, value);
            }
            else
            {
                // Other descriptors, such as the user description, accept any bytes and length.
                descriptor.SetValue(value);
            }

            // When no server exists any more the reply is dropped and only a warning is logged.
            if (responseNeeded)
            {
                if (GattServer == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to send response since GattServer is null!");
                    return;
                }

                GattServer.SendResponse(device, requestId, gattStatus, 0, new byte[0]);
            }
        }

        /// <summary>
        /// Checks a CCCD write against the characteristic's advertised properties and stores only
        /// accepted values; either enable value releases the setup wait.
        /// </summary>
        private GattStatus ValidateDescriptor(BluetoothGattDescriptor descriptor, BluetoothGattCharacteristic characteristic, byte[] value)
        {
            // check for client config
            bool supportsNotifications = (characteristic.Properties & GattProperty.Notify) == GattProperty.Notify;
            bool supportsIndications = (characteristic.Properties & GattProperty.Indicate) == GattProperty.Indicate;

            Logger.Debug(DEBUG_TAG, $"Support detected: notif = {supportsNotifications}, indicate = {supportsIndications}");

            // A characteristic with neither property cannot be subscribed to at all, so every CCCD
            // write to it is refused.
            if (!supportsNotifications && !supportsIndications)
            {
                Logger.Debug(DEBUG_TAG, $"Characteristic doesn't support notif or indications...");
                return GattStatus.RequestNotSupported;
            }

            // Any CCCD value must be exactly 2 bytes; a 1- or 3-byte write gets
            // InvalidAttributeLength and is not stored.
            if (value.Length != 2)
            {
                Logger.Debug(DEBUG_TAG, $"Wrong length of descriptor value");
                return GattStatus.InvalidAttributeLength;
            }

            // Disabling is always accepted and does not touch the setup event; each enable value
            // is accepted only when the matching property is advertised.
            if (Arrays.Equals(System.Linq.Enumerable.ToArray(BluetoothGattDescriptor.DisableNotificationValue), value))
            {
                Logger.Debug(DEBUG_TAG, $"Disabling notifications!");
                descriptor.SetValue(value);
            }
            else if (supportsNotifications && Arrays.Equals(System.Linq.Enumerable.ToArray(BluetoothGattDescriptor.EnableNotificationValue), value))
            {
                Logger.Debug(DEBUG_TAG, $"Enabling notifications!");
                descriptor.SetValue(value);
                EnableNotificationsFinished.Set();
            }
            else if (supportsIndications && Arrays.Equals(System.Linq.Enumerable.ToArray(BluetoothGattDescriptor.EnableIndicationValue), value))
            {
                Logger.Debug(DEBUG_TAG, $"Enabling indication!");
                descriptor.SetValue(value);
                EnableNotificationsFinished.Set();
            }
            else
            {
                // A 2-byte value matching none of the known values is refused and not stored.
                return GattStatus.RequestNotSupported;
            }

            return GattStatus.Success;
        }

        /// <summary>
        /// Receives GATT server events on a stack thread and posts each to the main looper, so the
        /// transport's handlers always run on one thread.
        /// </summary>
        private class RenritoGattServerCallback : BluetoothGattServerCallback
        {
            private readonly AbstractNativeBlePeripheralTransport Transport;

            public RenritoGattServerCallback(AbstractNativeBlePeripheralTransport transport)
            {
                Transport = transport;
            }

            /// <summary>
            /// Events are dropped with only a warning when no main looper exists.
            /// </summary>
            public override void OnConnectionStateChange(BluetoothDevice device, [GeneratedEnum] ProfileState status, [GeneratedEnum] ProfileState newState)
            {
                Logger.Debug(DEBUG_TAG, $"OnConnectionStateChange");
                base.OnConnectionStateChange(device, status, newState);

                // The callback's status argument carries the GATT status code, so it is read back
                // as GattStatus for the success check in ConnectedCentral.
                GattStatus gattStatus = (GattStatus)status;

                if (Looper.MainLooper == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnConnectionStateChange since main looper was null!");
                    return;
                }

                // A new handler is created per event; all events post to the same main looper, so
                // they run in the order they were posted.
                var h = new Handler(Looper.MainLooper);
                h.Post(() =>
                {
                    // Only Connected with a non-null device goes to ConnectedCentral; every other
                    // new state is handled as a disconnection.
                    if (newState == ProfileState.Connected) // == 2
                    {
                        if (device == null)
                        {
                            Logger.Warn(DEBUG_TAG, $"Unable to set connection state to connected due to device being null!");
                            return;
                        }
                        Transport.ConnectedCentral(device, gattStatus);
                    }
                    else
                    {
                        // The device is passed on even when it is null; DisconnectedCentral only
                        // logs it through a null-conditional access.
                        Transport.DisconnectedCentral(device, gattStatus);
                    }
                });
            }

            /// <summary>
            /// Null checks happen before posting, so the transport's read handler always gets a
            /// device and a characteristic.
            /// </summary>
            public override void OnCharacteristicReadRequest(BluetoothDevice device, int requestId, int offset, BluetoothGattCharacteristic characteristic)
            {
                base.OnCharacteristicReadRequest(device, requestId, offset, characteristic);

                if (Looper.MainLooper == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnCharacteristicReadRequest since main looper was null!");
                    return;
                }

                // A request dropped here gets no response from the server.
                if (characteristic == null || device == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnCharacteristicReadRequest since Device is null = {device == null} - Characteristic is null = {characteristic == null}");
                    return;
                }

                Logger.Debug(DEBUG_TAG, $"OnCharacteristicReadRequest: {characteristic.Uuid}");
                Logger.Debug(DEBUG_TAG, $"Charateristic current value: {Arrays.ToString(characteristic.GetValue())}");

                // The read is answered later from the main looper, using the characteristic's
                // value at that moment.
                var h = new Handler(Looper.MainLooper);
                h.Post(() =>
                {
                    Transport.CharacteristicReadRequest(device, requestId, offset, characteristic);
                });
            }

            /// <summary>
            /// No null check is made here, because NotificationSent only logs the device and sets
            /// the chunk event.
            /// </summary>
            public override void OnNotificationSent(BluetoothDevice device, [GeneratedEnum] GattStatus status)
            {
                Logger.Debug(DEBUG_TAG, $"OnNotificationSent");
                base.OnNotificationSent(device, status);

                if (Looper.MainLooper == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnNotificationSent since main looper was null!");
                    return;
                }

                // Posting means the event is set from the main looper, which is why
                // WriteTransportData waits on a pool thread.
                var h = new Handler(Looper.MainLooper);
                h.Post(() =>
                {
                    Transport.NotificationSent(device, status);
                });
            }

            /// <summary>
            /// Copies the request arguments into a main-looper post after the same looper and null
            /// checks as the read path.
            /// </summary>
            public override void OnCharacteristicWriteRequest(BluetoothDevice device, int requestId, BluetoothGattCharacteristic characteristic, bool preparedWrite, bool responseNeeded, int offset, byte[] value)
            {
                Logger.Debug(DEBUG_TAG, $"OnCharacteristicWriteRequest");
                base.OnCharacteristicWriteRequest(device, requestId, characteristic, preparedWrite, responseNeeded, offset, value);

                if (Looper.MainLooper == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnCharacteristicWriteRequest since main looper was null!");
                    return;
                }

                if (characteristic == null || device == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnCharacteristicWriteRequest since Device is null = {device == null} - Characteristic is null = {characteristic == null}");
                    return;
                }

                var h = new Handler(Looper.MainLooper);
                h.Post(() =>
                {
                    // A null payload becomes an empty array, so ReceivedTransportData and the
                    // length log never see null.
                    Transport.CharacteristicWriteRequest(device, requestId, characteristic, preparedWrite, responseNeeded, offset, value ?? new byte[0]);
                });
            }

            /// <summary>
            /// Descriptor reads follow the same checks and posting as characteristic reads.
            /// </summary>
            public override void OnDescriptorReadRequest(BluetoothDevice device, int requestId, int offset, BluetoothGattDescriptor descriptor)
            {
                Logger.Debug(DEBUG_TAG, $"OnDescriptorReadRequest");
                base.OnDescriptorReadRequest(device, requestId, offset, descriptor);

                if (Looper.MainLooper == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnDescriptorReadRequest since main looper was null!");
                    return;
                }

                if (descriptor == null || device == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnDescriptorReadRequest since Device is null = {device == null} - Descriptor is null = {descriptor == null}");
                    return;
                }

                var h = new Handler(Looper.MainLooper);
                h.Post(() =>
                {
                    Transport.DescriptorReadRequest(device, requestId, offset, descriptor);
                });
            }

            /// <summary>
            /// Descriptor writes, including CCCD subscriptions that complete setup, follow the same
            /// checks and posting.
            /// </summary>
            public override void OnDescriptorWriteRequest(BluetoothDevice device, int requestId, BluetoothGattDescriptor descriptor, bool preparedWrite, bool responseNeeded, int offset, byte[] value)
            {
                Logger.Debug(DEBUG_TAG, $"OnDescriptorWriteRequest");
                base.OnDescriptorWriteRequest(device, requestId, descriptor, preparedWrite, responseNeeded, offset, value);

                if (Looper.MainLooper == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnDescriptorWriteRequest since main looper was null!");
                    return;
                }

                if (descriptor == null || device == null)
                {
                    Logger.Warn(DEBUG_TAG, $"Unable to process OnDescriptorWriteRequest since Device is null = {device == null} - Descriptor is null = {descriptor == null}");
                    return;
                }

                var h = new Handler(Looper.MainLooper);
                h.Post(() =>
                {
                    // A null value becomes an empty array, which a CCCD check then refuses with
                    // InvalidAttributeLength.
                    Transport.DescriptorWriteRequest(device, requestId, descriptor, preparedWrite, responseNeeded, offset, value ?? new byte[0]);
                });
            }
        }
    }
}
