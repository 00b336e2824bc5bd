/*
 * Connects to an RFCOMM server over classic Bluetooth as a client, using either a supplied remote
 * address or a device found by discovery scans. WaitForValidConnection drives the attempts. When a
 * connect fails, it records the device's upper-cased address in FailedServerAddresses and, if
 * AutoFindServer is set, calls FindRfcommServer. While that method scans, DidDiscoveredDevice
 * receives each discovery event, takes the first device not in the failed list into
 * FoundServerDevice and cancels the scan. The failed list is rebuilt at the start of each
 * WaitForValidConnection call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Bluetooth;
using Java.Util;
using SharedCore.Discovery;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using RalriTra.Discovery;
using Exception = System.Exception;

namespace RalriTra.Transports
{
    public class NativeRfcommClientTransport : AbstractNativeRfcommTransport
    {
        private const string DEBUG_TAG = "NativeRfcommClientTransport";
        public bool AutoFindServer { get; set; } = true;

        internal ClassicDiscoverer Discoverer { get; set; }
        private BluetoothDevice FoundServerDevice { get; set; }

        /// <summary>
        /// Upper-cased addresses that failed to connect during the current WaitForValidConnection
        /// call; discovery skips devices listed here.
        /// </summary>
        private List<string> FailedServerAddresses = new List<string>();

        /// <summary>
        /// Returns null when the converted address is empty or no adapter is available; otherwise
        /// returns the adapter's remote device object for that address.
        /// </summary>
        internal BluetoothDevice ValidateAndCreateRemoteDevice(string address)
        {
            BluetoothDevice serverDevice = null;
            address = address.CreateConnectableBluetoothAddress();
            if (!string.IsNullOrEmpty(address) && null != BluetoothAdapter)
            {
                serverDevice = BluetoothAdapter.GetRemoteDevice(address);
            }

            return serverDevice;
        }


        /// <summary>
        /// Builds a fresh discoverer that uses the known filter with the uncategorized major device
        /// class. It then scans in 10-second rounds until a server is found, the guard times out or
        /// the transport is cancelled. Scan exceptions are only logged, so the next round still
        /// runs. The discoverer is cleaned up before FoundServerDevice, which may be null, is
        /// returned.
        /// </summary>
        internal async Task<BluetoothDevice> FindRfcommServer(TimeoutGuard timeoutGuard)
        {
            Logger.Debug(DEBUG_TAG, "Trying to find a RFCOMM server in proximity!", "FindRfcommServer");

            Logger.Debug(DEBUG_TAG, "Create and setup classic discoverer...", "FindRfcommServer");
            Discoverer = new ClassicDiscoverer
            {
                FilterBehaviour = DiscovererFilterBehaviour.KnownFilter
            };

            Discoverer.FilterMajorCoDs.Add(MajorDeviceClass.Uncategorized);
            Discoverer.DiscoveredDevice += async (sender, e) =>
            {
                await DidDiscoveredDevice(e);
            };

            // Cleared before scanning because DidDiscoveredDevice ignores every discovery while
            // this field is set.
            FoundServerDevice = null;
            while (!timeoutGuard.HasTimedout() && null == FoundServerDevice && !IsCancelled)
            {
                try
                {
                    await Discoverer.StartDiscovery(new TimeSpan(0, 0, 10));
                }
                catch (System.Exception ex)
                {
                    Logger.Error(DEBUG_TAG, $"Exception discovering devices; {ex}", ex, "FindRfcommServer");
                }
            }
            

            Logger.Debug(DEBUG_TAG, "Cleaning up discoverer", "FindRfcommServer");
            await Discoverer.CleanupDiscoverer();

            return FoundServerDevice;
        }

        internal Task DidDiscoveredDevice(DiscovererDiscoveredDeviceEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, "Did discover device: " + e.DeviceAddress + " (" + e.Name + ")", "DidDiscoveredDevice");

            // Once a device has been picked, later discovery events are dropped.
            if (null != FoundServerDevice)
            {
                Logger.Debug(DEBUG_TAG, "Ignored discover -- already processing a found device: " + FoundServerDevice.Address, "DidDiscoveredDevice");
                return Task.CompletedTask;
            }

            FoundServerDevice = ValidateAndCreateRemoteDevice(e.DeviceAddress);
            if (null != FoundServerDevice)
            {
                // Both sides of this check are upper-cased, matching how WaitForValidConnection
                // stores failed addresses. A server that already failed in this call is disposed
                // and the field reset, so scanning goes on.
                if (FailedServerAddresses.Contains(FoundServerDevice.Address.GetValue().ToUpper()))
                {
                    Logger.Debug(DEBUG_TAG, "Ignored -- found server device already in attempt-list...", "DidDiscoveredDevice");
                    FoundServerDevice.Dispose();
                    FoundServerDevice = null;
                    return Task.CompletedTask;
                }

                Logger.Debug(DEBUG_TAG, "Found new server device NOT in our failed-list! Attempt to connect!", "DidDiscoveredDevice");
                if (null != Discoverer)
                {
                    // Stops the scan once a usable device is picked; the loop in FindRfcommServer
                    // then exits because FoundServerDevice is set.
                    Discoverer.CancelDiscovery();
                }
                else
                {
                    Logger.Warn(DEBUG_TAG, "Discoverer was null when trying to cancel discovery!", null, "DidDiscoveredDevice");
                }
            }

            return Task.CompletedTask;
        }

        protected override async Task<BluetoothSocket> WaitForValidConnection(TimeoutGuard timeoutGuard)
        {
            Logger.Info(DEBUG_TAG, "Waiting for valid connection", "WaitForValidConnection");

            BluetoothDevice serverDevice = null;
            // Because the failed list is new for each call, servers that failed during an earlier
            // call are tried again.
            FailedServerAddresses = new List<string>();

            // A supplied address that cannot be turned into a device aborts with an exception
            // rather than falling back to discovery.
            if (!string.IsNullOrEmpty(RemoteDeviceAddress))
            {
                Logger.Info(DEBUG_TAG, "Trying to use the supplied remote device: " + RemoteDeviceAddress, "WaitForValidConnection");

                serverDevice = ValidateAndCreateRemoteDevice(RemoteDeviceAddress);
                if (null == serverDevice)
                {
                    throw new SharedCoreException(SharedCoreErrorCode.ConnectionCreateSocketDataError);
                }
            }

            BluetoothSocket socket = null;
            do
            {
                if (null != serverDevice)
                {
                    string serverAddress = serverDevice.Address.GetValue();
                    Logger.Info(DEBUG_TAG, "Create RFCOMM server socket to the: " + serverAddress, "WaitForValidConnection");

                    // Opens an insecure RFCOMM socket to the service record for ServiceUUID.
                    socket = serverDevice.CreateInsecureRfcommSocketToServiceRecord(ServiceUUID);
                    try
                    {
                        if (null == socket)
                        {
                            throw new InvalidOperationException("Socket can't be null");
                        }

                        Logger.Info(DEBUG_TAG, "Connecting to remote device: " + serverAddress, "WaitForValidConnection");
                        await socket.ConnectAsync();
                        Logger.Info(DEBUG_TAG, "Connected to remote device: " + serverAddress, "WaitForValidConnection");
                    }
                    catch (Exception ex)
                    {
                        // On any failure the socket and device are disposed and the address is
                        // added to the failed list. Setting serverDevice to null lets the block
                        // below start discovery.
                        Logger.Error(DEBUG_TAG, $"Exception trying to connect to remote device: {ex}", ex, "WaitForValidConnection");

                        if (null != socket)
                        {
                            socket.Dispose();
                        }
                        socket = null;

                        serverDevice.Dispose();
                        serverDevice = null;

                        Logger.Debug(DEBUG_TAG, "Adding server " + serverAddress + " to failed-list", "WaitForValidConnection");
                        FailedServerAddresses.Add(serverAddress.ToUpper());
                    }
                }

                // Discovery runs only when no device is at hand. With AutoFindServer off, a failed
                // or absent device ends the loop.
                if (null == serverDevice && AutoFindServer && !IsCancelled && !timeoutGuard.HasTimedout())
                {
                    Logger.Info(DEBUG_TAG, "Try to find a RFCOMM server then...", "WaitForValidConnection");
                    serverDevice = await FindRfcommServer(timeoutGuard);
                }

            } while (!IsCancelled && null == socket && null != serverDevice);

            // The loop ends once connected, once cancelled, or when discovery returns no device.
            // For example, if a supplied address fails, it is listed as failed, discovery then
            // picks a different device, and the next pass tries that device.
            Logger.Info(DEBUG_TAG, "Finished attempting to find a RFCOMM server", "WaitForValidConnection");

            // Returns null when no connection was made.
            return socket;
        }
    }
}
