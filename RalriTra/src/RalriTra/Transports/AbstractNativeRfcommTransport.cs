/*
 * Bluetooth RFCOMM session transport that gets a connected socket from the subclass, then runs a
 * background read loop that forwards incoming bytes to ReceivedTransportData on the Android main
 * thread. SetupTransport must succeed before writes work, because Connected is set to true only by
 * the receiver loop once it starts. Two AutoResetEvents tie the threads together:
 * ReceiverThreadStarted releases setup, and DisconnectionFinished releases a waiting disconnect.
 * Cleanup ends the loop, either by waiting for it to stop or by cancelling its token after a
 * delay, then closes the socket and clears the remote identity.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using Android.OS;
using Android.Bluetooth;
using Xamarin.Forms;
using Java.Util;
using SharedCore.Sessions.Transports;
using SharedCore.Sessions;
using SharedCore.Logging;
using SharedCore.Helpers;
using SharedCore.Exceptions;

namespace RalriTra.Transports
{
    public abstract class AbstractNativeRfcommTransport : AbstractSessionTransport
    {
        private const string DEBUG_TAG = nameof(AbstractNativeRfcommTransport);

        public override SessionTransportType TransportType => SessionTransportType.Rfcomm;

        public UUID ServiceUUID { get; set; } = UUID.NameUUIDFromBytes(new byte[2]);

        protected BluetoothAdapter BluetoothAdapter { get; set; }

        public string RemoteDeviceAddress { get; set; } = string.Empty;
        public string RemoteDeviceName { get; set; } = string.Empty;

        /// <summary>
        /// Set by SetupTransport and read by both the receiver loop and WriteTransportData; Cleanup
        /// closes it and sets it to null.
        /// </summary>
        private BluetoothSocket? RemoteSocket;
        private Task ReceiverThread;
        private CancellationTokenSource ReceiverCancellationTokenSource;

        /// <summary>
        /// Set by WaitForData right after it marks the transport Connected; SetupTransport waits up
        /// to 5 s for it.
        /// </summary>
        private readonly AutoResetEvent ReceiverThreadStarted = new AutoResetEvent(false);
        /// <summary>
        /// Set when the receiver loop exits for any reason; DisconnectTransport can wait up to 30 s
        /// for it.
        /// </summary>
        private readonly AutoResetEvent DisconnectionFinished = new AutoResetEvent(false);

        /// <summary>
        /// If set to true, this transport will wait for the remote device to disconnect. If set to false, the transport will brute-force
        /// disconnect and not wait for the remove disconnection. If you enable this, you'll have to handle the lifecycle of the transport
        /// to make sure it eventually disconnect - otherwise the session will not destroy.
        /// True: We will wait for the remote device to disconnect, and then actually disconnect transport.
        /// False: We will brute-force disconnect, without waiting for any disconnection.
        /// </summary>
        public bool WaitForDisconnect { get; set; } = true;

        protected AbstractNativeRfcommTransport()
        {
            BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
        }

        /// <summary>
        /// SetupTransport keeps the result only if the guard has not timed out and the socket has a
        /// remote device and reports connected; otherwise setup returns false.
        /// </summary>
        protected abstract Task<BluetoothSocket?> WaitForValidConnection(TimeoutGuard timeoutGuard);

        protected override async Task<bool> SetupTransport(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Setting up transport!");

            // A missing service UUID is thrown as an error rather than returned as false, so
            // callers see a specific error code.
            if (ServiceUUID == null)
            {
                throw new SharedCoreException(SharedCoreErrorCode.RFCOMM_CONNECT_FAILED_NO_SERVICE_ID, "Missing RFCOMM service UUID");
            }

            var timeoutGuard = new TimeoutGuard(timeout);
            RemoteSocket = await WaitForValidConnection(timeoutGuard);
            if (!timeoutGuard.HasTimedout())
            {
                if (RemoteSocket?.RemoteDevice != null)
                {
                    if (RemoteSocket.IsConnected)
                    {
                        Logger.Debug(DEBUG_TAG, "Got connection -- starting receiver thread...!");
                        Logger.Debug(DEBUG_TAG, "Connected to remote device: " + RemoteSocket.RemoteDevice.Address);

                        RemoteDeviceAddress = RemoteSocket.RemoteDevice.Address.GetValue();
                        RemoteDeviceName = RemoteSocket.RemoteDevice.Name.GetValue();

                        // Clearing the event first means a signal left over from an earlier
                        // session cannot let setup report success before this receiver has
                        // started.
                        ReceiverThreadStarted.Reset();
                        // LongRunning asks the scheduler for a dedicated thread, because the read
                        // loop blocks for the whole session.
                        ReceiverThread = new Task(async () =>
                       {
                           await WaitForData();
                       }, TaskCreationOptions.LongRunning);
                        ReceiverThread.Start();

                        // The inner lambda returns true on timeout, so the negated result is true
                        // only if the receiver signalled within 5 s. The blocking WaitOne runs on
                        // a pool thread so that the awaiting caller is not blocked.
                        return !await Task.Run(() =>
                        {
                            return !ReceiverThreadStarted.WaitOne(TimeSpan.FromSeconds(5));
                        });
                    }
                }
            }
            Logger.Debug(DEBUG_TAG, "Failed -- no valid connection :(");

            return false;
        }

        protected override async Task<bool> WriteTransportData(byte[] data)
        {
            // Connected comes from the receiver loop, so writes are refused before the loop starts
            // and after it exits, even if the socket is still open.
            if (Connected)
            {
                if (RemoteSocket?.OutputStream != null && RemoteSocket.IsConnected)
                {
                    Logger.Debug(DEBUG_TAG, $"Writing data: {ByteHelper.ByteArrayToString(data).MaskWithStars()}, Length: {data.Length}");
                    await RemoteSocket.OutputStream.WriteAsync(data, 0, data.Length);
                    return true;
                }
            }

            Logger.Warn(DEBUG_TAG, $"Unable to write to Transport. Connected: {Connected}, RemoteSocket.IsConnected: {RemoteSocket?.IsConnected}, RemoteSocket OutputStream exists: {RemoteSocket?.OutputStream != null}");
            return false;
        }

        private async Task DisconnectTransport(bool waitForDisconnect)
        {
            // The wait's result is discarded, so after 30 s without a remote disconnect, cleanup
            // carries on anyway.
            if (waitForDisconnect)
            {
                Logger.Debug(DEBUG_TAG, "Waiting for disconnection...");

                await Task.Run(() =>
                {
                    DisconnectionFinished.Reset();
                    // Resetting here discards any earlier signal, so only a receiver exit after
                    // this point ends the wait.
                    return DisconnectionFinished.WaitOne(TimeSpan.FromSeconds(30)); // Wait max 30 s for disconnection
                });
            }
            else
            {
                Logger.Debug(DEBUG_TAG, "Don't wait for disconnect -- brute-force DIE!");

                // It's okay to be dirty here -- close the BT transports and brute-force exit
                await Task.Delay(3000);

                // The token is cancelled only after the fixed 3 s delay, which gives pending
                // traffic a short time to finish.
                if (ReceiverThread != null)
                {
                    ReceiverCancellationTokenSource?.Cancel();

                    Logger.Debug(DEBUG_TAG, "CleanUp: ReceiveThread Status: " + ReceiverThread.Status.ToString());
                }
            }
        }

        public override async Task<bool> Cleanup(bool forced = false)
        {
            Logger.Debug(DEBUG_TAG, $"Cleaning up transport (forced = {forced})");
            try
            {
                // If the receiver has already stopped, Connected is false and the disconnect wait
                // is skipped.
                if (Connected)
                {
                    await DisconnectTransport(WaitForDisconnect);
                }

                await base.Cleanup(forced); // Will cancel us
                // Both streams are closed before the socket so that a read blocked in WaitForData
                // can end.
                if (RemoteSocket != null)
                {
                    RemoteSocket.InputStream?.Close();
                    RemoteSocket.OutputStream?.Close();
                    RemoteSocket.Close();
                    RemoteSocket.Dispose();
                    RemoteSocket = null;
                }

                ReceiverThread = null;
                RemoteSocket = null;
                RemoteDeviceAddress = string.Empty;
                RemoteDeviceName = string.Empty;
            }
            catch (Exception e)
            {
                Logger.Error(DEBUG_TAG, $"Exception during Cleanup... {e}", e);
                throw;
            }

            Logger.Debug(DEBUG_TAG, "CleanUp Completed");

            return true;
        }

        public override bool Cancel()
        {
            Logger.Debug(DEBUG_TAG, "Cancelling the receiver cancellation token");
            // Cancelling the receiver token lets a pending ReadAsync observe cancellation; the
            // base class then handles its own cancellation.
            ReceiverCancellationTokenSource?.Cancel();

            return base.Cancel();
        }

        public override string GetRemoteAddress()
        {
            return RemoteDeviceAddress;
        }

        public override string GetRemoteName()
        {
            return RemoteDeviceName;
        }

        /// <summary>
        /// Runs on the receiver task for the whole session and returns only after the loop ends. It
        /// marks Connected true before signalling start and marks it false before signalling
        /// disconnection, so waiters always see the updated flag.
        /// </summary>
        private async Task WaitForData()
        {
            byte[] buffer = new byte[1024];

            Logger.Debug(DEBUG_TAG, "Listening for data from device: " + GetRemoteAddress());

            Connected = true;
            ReceiverThreadStarted.Set();

            ReceiverCancellationTokenSource = new CancellationTokenSource();

            try
            {
                do
                {
                    var dataStream = new System.IO.MemoryStream();
                    var cancellationToken = ReceiverCancellationTokenSource.Token;

                    // Throwing here exits the loop through the catch below, which still clears
                    // Connected and signals DisconnectionFinished.
                    if (RemoteSocket?.InputStream == null)
                        throw new System.InvalidOperationException($"Remote socket is null = {RemoteSocket == null}; InputStream is null = {RemoteSocket?.InputStream == null}");

                    // Each read returns at most 1024 bytes. For example, a 1500-byte message
                    // reaches ReceivedTransportData in at least two separate calls, and nothing
                    // here joins them back together.
                    var count = await RemoteSocket.InputStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken); // This will only wait for the amount of bytes the buffer can hold: 1024, before triggering

                    // Bytes that arrive after cancellation has been requested are dropped, not
                    // forwarded.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        Logger.Debug(DEBUG_TAG, "Received " + count + " bytes");

                        dataStream.Write(buffer, 0, count);
                        // A read of zero bytes leaves the stream empty, so nothing is posted.
                        if (dataStream.Length > 0)
                        {
                            // ToArray copies the bytes, which is needed because the shared buffer
                            // is overwritten by the next read before the posted callback runs.
                            var data = dataStream.ToArray();

                            if (Looper.MainLooper == null)
                                throw new InvalidOperationException("MainLooper can not be null!");

                            // Posting to the main looper runs ReceivedTransportData on the Android
                            // main thread instead of the receiver thread.
                            var handler = new Handler(Looper.MainLooper);
                            handler.Post(() =>
                           {
                               ReceivedTransportData(data);
                           });
                        }
                    }
                    else
                    {
                        Logger.Debug(DEBUG_TAG, "Recevier thread cancelled by cancellation token --------------------");
                    }
                }
                while (!IsCancelled);
            }
            catch (Exception e)
            {
                // Any exception, including one from a stream closed during cleanup, ends the loop;
                // it is logged but not rethrown.
                Logger.Error(DEBUG_TAG, $"Exception while waiting for data. Exception: {e}", e);
            }

            Logger.Debug(DEBUG_TAG, "Stopped listening to device: " + GetRemoteAddress());

            Connected = false;
            DisconnectionFinished.Set();
        }
    }
}
