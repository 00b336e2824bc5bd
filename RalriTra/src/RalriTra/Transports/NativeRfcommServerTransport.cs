/*
 * Waits, as the listening side, for a remote device to open an insecure RFCOMM connection under
 * the transport's ServiceUUID, using the time left on the caller's TimeoutGuard for both the
 * discoverable-mode request and the accept. The listening socket is kept in a field so Cancel can
 * close it to abort a pending accept and Cleanup can release it. Any failure while waiting is
 * logged, the sockets are closed, and null is returned.
 */
using System;
using Android.Bluetooth;
using Java.Util;
using Xamarin.Forms;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Exceptions;

namespace RalriTra.Transports
{
    public class NativeRfcommServerTransport : AbstractNativeRfcommTransport
    {
        private const string DEBUG_TAG = nameof(NativeRfcommServerTransport);
        private BluetoothServerSocket ServerSocket;

        protected override async Task<BluetoothSocket?> WaitForValidConnection(TimeoutGuard timeoutGuard)
        {
            Logger.Debug(DEBUG_TAG, "Waiting for valid connection as RFCOMM server using UUID: " + ServiceUUID?.ToString());

            if (BluetoothAdapter == null)
            {
                Logger.Warn(DEBUG_TAG, "No Bt adapter... Aborting...");
                return null;
            }

            // The listener registers an SDP record under this service name and ServiceUUID;
            // insecure means the link needs no pairing or encryption.
            ServerSocket = BluetoothAdapter.ListenUsingInsecureRfcommWithServiceRecord("DALVIDEX_RFCOMM_SERVICE", ServiceUUID);
            BluetoothSocket? socket = null;

            try
            {
                // Whole seconds remaining, truncated: 29.8 s left gives 29, so discoverable mode
                // is requested for 29 s and the accept below waits 29000 ms.
                var totalTimeoutSeconds = (int)Math.Truncate(timeoutGuard.RemainingUntilTimeout().TotalSeconds);

                Logger.Debug(DEBUG_TAG, "Current scan-mode: " + BluetoothAdapter.ScanMode.ToString());

                // Only request permission if we're not in discoverable
                if (BluetoothAdapter.ScanMode != ScanMode.ConnectableDiscoverable)
                {
                    Logger.Info(DEBUG_TAG, "Attempt to enable discoverable mode...");

                    // Discoverable mode is enabled through the INativeImplementations service
                    // resolved from Xamarin.Forms DependencyService; a missing service or a
                    // refused request ends the wait without a connection.
                    var device = DependencyService.Get<INativeImplementations>();

                    if (device == null)
                    {
                        Logger.Warn(DEBUG_TAG, "Native device resource instance NOT found!");
                        throw new SharedCoreException(SharedCoreErrorCode.RFCOMM_CONNECT_FAILED_UNSPECIFIED, "No device resource found to enable discoverable mode");
                    }

                    var discoverableStatus = await device.EnableBluetoothDiscoverableMode(totalTimeoutSeconds);
                    if (!discoverableStatus)
                    {
                        Logger.Info(DEBUG_TAG, "Discoverable mode rejected by user");
                        throw new SharedCoreException(SharedCoreErrorCode.RFCOMM_CONNECT_FAILED_UNSPECIFIED, "Discoverable mode denied by user");
                    }
                }

                Logger.Info(DEBUG_TAG, "Awaiting client connection for " + totalTimeoutSeconds + "s.");
                if (ServerSocket == null)
                {
                    throw new InvalidOperationException($"{nameof(ServerSocket)} can't be null");
                }
                socket = await ServerSocket.AcceptAsync(totalTimeoutSeconds * 1000);
                Logger.Info(DEBUG_TAG, "Connected to client device!");

            }
            catch (Exception e)
            {
                // The SharedCoreExceptions thrown above land here too, so any failure, including a
                // refused discoverable request or an accept timeout, reaches the caller as a null
                // socket with both sockets closed.
                Logger.Error(DEBUG_TAG, $"Exception waiting for client to connect to us...: {e}", e);

                if (socket != null)
                {
                    socket.InputStream?.Close();
                    socket.OutputStream?.Close();
                    socket.Close();
                    socket.Dispose();
                    socket = null;
                }
                if (ServerSocket != null)
                {
                    ServerSocket.Close();
                    ServerSocket.Dispose();
                    ServerSocket = null;
                }
            }

            return socket;
        }

        public override Task<bool> Cleanup(bool forced = false)
        {
            Logger.Info(DEBUG_TAG, "Cleaning up server-RFCOMM");
            if (ServerSocket != null)
            {
                ServerSocket.Close();
                ServerSocket.Dispose();
                // Clearing the field lets a later Cleanup or failed wait skip the socket that has
                // already been released.
                ServerSocket = null;
            }

            return base.Cleanup(forced);
        }

        public override bool Cancel()
        {
            Logger.Info(DEBUG_TAG, "Cancelling server-RFCOMM");
            if (ServerSocket != null)
            {
                ServerSocket.Close();
            }

            return base.Cancel();
        }
    }
}
