/*
 * Runs Bluetooth Classic inquiry on the default adapter and reports each newly seen device that
 * passes a major device class filter. A broadcast receiver, registered when waiting starts, turns
 * found-device intents into DidFindDevice calls and discovery-finished intents into a signal on an
 * AutoResetEvent. WaitForDiscovery restarts the inquiry each time it finishes, until the timeout
 * guard expires or cancellation is requested. StartDiscovery resets the seen-device list and the
 * cancellation source before waiting. CleanupDiscoverer stops the inquiry, unregisters the
 * receiver and empties the list, so the next run registers the receiver again.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using SharedCore.Discovery;
using SharedCore.Helpers;
using SharedCore.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace RalriTra.Discovery
{
    internal class ClassicDiscoverer : AbstractDiscoverer
    {
        private const string DEBUG_TAG = "ClassicDiscoverer";
        /// <summary>
        /// Keeps StartDiscovery from being called on the adapter while an inquiry this object
        /// started is running; cleared by StopScanning and by the finished broadcast.
        /// </summary>
        private bool IsScanning = false;
        private readonly BluetoothAdapter? BluetoothAdapter;

        /// <summary>
        /// Major classes a device is compared against; when empty, DidFindDevice switches
        /// FilterBehaviour to AcceptAll.
        /// </summary>
        public List<MajorDeviceClass> FilterMajorCoDs { get; }
        public DiscovererFilterBehaviour FilterBehaviour { get; set; }

        private class ClassicDiscovererReceiver : BroadcastReceiver
        {
            private readonly ClassicDiscoverer discoverer;

            public ClassicDiscovererReceiver(ClassicDiscoverer discoverer) : base()
            {
                this.discoverer = discoverer;
            }

            public override void OnReceive(Context? context,
                                           Intent? intent)
            {
                if (intent != null)
                {
                    var action = intent.Action;
                    switch (action)
                    {
                        case BluetoothDevice.ActionFound:
                            {
                                // Found intents without a device extra are dropped; RSSI falls
                                // back to 0 when the intent carries no RSSI extra.
                                if (intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) is BluetoothDevice device)
                                {
                                    var rssi = intent.GetShortExtra(BluetoothDevice.ExtraRssi, 0);
                                    discoverer.DidFindDevice(device, rssi);
                                }
                                break;
                            }
                        case BluetoothAdapter.ActionDiscoveryFinished:
                            {
                                // Lets WaitForDiscovery wake and start the next inquiry pass.
                                discoverer.DidFinishDiscovery();
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Devices seen in the current run. A device is added before filtering, so a device
        /// rejected once is not evaluated again until StartDiscovery clears the list.
        /// </summary>
        private readonly List<BluetoothDevice> foundBluetoothDevices = new();

        private ClassicDiscovererReceiver? Receiver;

        /// <summary>
        /// Replaced on each StartDiscovery so a cancellation from an earlier run does not end the
        /// new one.
        /// </summary>
        private CancellationTokenSource DiscoveryCancellationSource = new();

        /// <summary>
        /// Set by DidFinishDiscovery when an inquiry ends and by CancelDiscovery; WaitForDiscovery
        /// blocks on it inside Task.Run, not on the calling thread.
        /// </summary>
        private readonly AutoResetEvent Discovering = new(false);

        internal ClassicDiscoverer() : base()
        {
            FilterMajorCoDs = new List<MajorDeviceClass>();

            // Devices without a Bluetooth adapter fail here, which also makes the factory
            // constructor throw.
            if (BluetoothAdapter.DefaultAdapter == null)
            {
                throw new InvalidOperationException("BluetoothAdapter not found");
            }
            else
            {
                BluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            }
        }

        private void SetupCallback()
        {
            // Registering only when no receiver exists keeps repeated waits from registering
            // duplicate receivers; RemoveCallback nulls the field so the next setup registers
            // again.
            if (Receiver == null)
            {
                Receiver = new ClassicDiscovererReceiver(this);

                var filter = new IntentFilter(BluetoothDevice.ActionFound);
                Application.Context.RegisterReceiver(Receiver, filter);
                filter = new IntentFilter(BluetoothDevice.ActionUuid);
                Application.Context.RegisterReceiver(Receiver, filter);
                filter = new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished);
                Application.Context.RegisterReceiver(Receiver, filter);
            }
        }

        private void RemoveCallback()
        {
            Application.Context.UnregisterReceiver(Receiver);
            Receiver = null;
        }

        private void StartScanning()
        {
            Logger.Debug(DEBUG_TAG, "Start scan requested!");

            if (IsScanning == false)
            {
                IsScanning = true;
                Logger.Debug(DEBUG_TAG, "Kicking scan for peripherals!");
                BluetoothAdapter.StartDiscovery();
            }
        }

        private void StopScanning()
        {
            Logger.Debug(DEBUG_TAG, "Stop scan requested!");

            if (IsScanning == true)
            {
                IsScanning = false;
                BluetoothAdapter.CancelDiscovery();
            }
        }

        private async Task<bool> WaitForDiscovery(TimeSpan timespan,
                                                  CancellationToken cancellationToken)
        {
            Logger.Debug(DEBUG_TAG, "Waiting for discovery");

            // One guard spans the whole wait; each loop pass waits only for the time the guard has
            // left.
            discoveryTimeoutGuard = new TimeoutGuard(timespan);

            SetupCallback();

            bool timedOut = false;
            while (discoveryTimeoutGuard.HasTimedout() == false && cancellationToken.IsCancellationRequested == false)
            {
                // After a finished broadcast clears IsScanning, this starts a new inquiry. For
                // example, if each inquiry ends after 12 s, a 30 s timeout starts three inquiries,
                // and the guard cuts the third short at 6 s.
                StartScanning();
                timedOut = await Task.Run(() =>
                {
                    // Clears any signal left from an earlier pass, so the wait reflects only
                    // events after this point.
                    Discovering.Reset();
                    return Discovering.WaitOne(discoveryTimeoutGuard.RemainingUntilTimeout()) == false;
                });
            }

            // True when the last pass ended on a signal rather than by running out of time.
            // Example: cancelling 5 s into a 30 s timeout sets the event, the token ends the loop,
            // and the result is true. In the 12 s example above, the third pass times out and the
            // result is false.
            return !timedOut;
        }

        public override Task<bool> StartDiscovery(TimeSpan timeout)
        {
            Logger.Debug(DEBUG_TAG, "Discovering objects");
            // Cleared so devices reported in an earlier run are reported again.
            foundBluetoothDevices.Clear();
            DiscoveryCancellationSource = new CancellationTokenSource();
            return WaitForDiscovery(timeout, DiscoveryCancellationSource.Token);
        }

        public override async Task<bool> CleanupDiscoverer()
        {
            Logger.Debug(DEBUG_TAG, "Cleaning up discoverer");

            await base.CleanupDiscoverer();

            // Leaves the object idle and unregistered, ready for a fresh StartDiscovery.
            StopScanning();
            RemoveCallback();
            foundBluetoothDevices.Clear();

            return true;
        }

        public override void CancelDiscovery()
        {
            Logger.Debug(DEBUG_TAG, "Cancelling discoverer!");
            // The token stops the loop from starting another pass, and Set wakes the current wait
            // at once rather than at its timeout.
            DiscoveryCancellationSource.Cancel();
            Discovering.Set();
        }

        private void DidFinishDiscovery()
        {
            Logger.Debug(DEBUG_TAG, $"Did Finish discovery!");
            // Ignored when IsScanning is already false, such as after StopScanning. Otherwise it
            // clears the flag, so the next pass can start a new inquiry, and wakes the waiter.
            if (IsScanning == true)
            {
                IsScanning = false;
                Discovering.Set();
            }
        }

        private void DidFindDevice(BluetoothDevice device,
                                   short rssi)
        {
            // Duplicates are matched by address, so repeat broadcasts for one device within a run
            // are skipped before any filtering.
            if (foundBluetoothDevices.Exists((existingDevice) => existingDevice.Address == device.Address))
            {
                Logger.Debug(DEBUG_TAG, $"Classic device found again, skipping it this time, Name: {device.Name}, Address: {device.Address}, CoD {device.BluetoothClass}, RSSI {rssi}");
                return;
            }

            Logger.Debug(DEBUG_TAG, $"Classic device found, Name: {device.Name}, Address: {device.Address}, CoD {device.BluetoothClass}, RSSI {rssi}");

            foundBluetoothDevices.Add(device);


            // This overwrites the FilterBehaviour property itself, so AcceptAll stays in force for
            // later devices until the factory sets the behaviour again.
            if (FilterMajorCoDs.Any() == false)
            {
                Logger.Debug(DEBUG_TAG, $"No CoD to filter on, overiding and accepting everything...");

                FilterBehaviour = DiscovererFilterBehaviour.AcceptAll;
            }

            Logger.Debug(DEBUG_TAG, $"Applying behaviour {FilterBehaviour.ToString()} on CoD Major for found device: {device.BluetoothClass.MajorDeviceClass.ToString()}");

            var matches = 0;
            foreach (var filterMajorCoD in FilterMajorCoDs)
            {
                // A device counts as matching when its major class enum value equals the
                // filter's value. Example: with filters {A, B} and the device matching only A,
                // matches is 1.
                if (device.BluetoothClass.MajorDeviceClass == filterMajorCoD)
                {
                    matches++;
                }
            }

            // Example with filters {Phone, Computer} and a Phone device, so matches is 1.
            // AcceptAtLeastOneFilter accepts it, MatchAllFilters rejects it (1 ≠ 2),
            // MatchNoFilters rejects it, and NoneMatching accepts it (1 ≠ 2). AcceptAll, or any
            // value without a case, reaches the accept path.
            switch (FilterBehaviour)
            {
                case DiscovererFilterBehaviour.AcceptAtLeastOneFilter:
                    {
                        if (matches == 0)
                        {
                            Logger.Debug(DEBUG_TAG, $"Ignored device {device.Address}; no matches");
                            return;
                        }
                        break;
                    }
                case DiscovererFilterBehaviour.MatchAllFilters:
                    {
                        if (matches != FilterMajorCoDs.Count)
                        {
                            Logger.Debug(DEBUG_TAG, $"Ignored device {device.Address}; too few matches");
                            return;
                        }
                        break;
                    }
                case DiscovererFilterBehaviour.MatchNoFilters:
                    {
                        if (matches > 0)
                        {
                            Logger.Debug(DEBUG_TAG, $"Ignored device {device.Address}; at least one match");
                            return;
                        }
                        break;
                    }
                case DiscovererFilterBehaviour.NoneMatching:
                    {
                        if (matches == FilterMajorCoDs.Count)
                        {
                            Logger.Debug(DEBUG_TAG, $"Ignored device {device.Address}; matching all filter CoDs");
                            return;
                        }
                        break;
                    }
            }

            Logger.Debug(DEBUG_TAG, $"Accepted found device {device.Address}");
            // A null name or address is reported as an empty string.
            OnDiscoveredDevice(new DiscovererDiscoveredDeviceEventArgs
            {
                DeviceAddress = device.Address ?? string.Empty,
                Name = device.Name ?? string.Empty,
                RSSI = rssi
            });
        }
    }
}
