/*
 * Runs a Bluetooth scan for a set time and turns each device it hears into a known object, or an
 * unknown hit, for the caller. VerifyPreconditions requires Bluetooth to be on and then checks the
 * Bluetooth permission. ProcessRequest then runs Discoverer, which must be set beforehand, and
 * feeds each reported device to DidDiscoveredDevice. DidDiscoveredDevice asks the subclass's
 * FindMatchingObjectForDiscoveredProperties for a match, remembers the identifiers it has seen and
 * raises DiscoveredObject. The two collections are cleared at the start of every run and hold only
 * that run's results, and the matches are returned in a new R.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Discovery;
using SharedCore.Logging;
using SharedCore.Request;
using Xamarin.Essentials;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Object is null for a device with no match, and SerialNumber and Address then hold the raw
    /// advertised name and address instead of the object's values.
    /// </summary>
    public class DiscoveredObjectEventArgs<T> : EventArgs where T : RenritoObject
    {
        public int RSSI { get; internal set; }
        public T Object { get; internal set; }
        public string SerialNumber { get; internal set; } = string.Empty;

        public string Address { get; internal set; } = string.Empty;
    }

    public abstract class AbstractDiscoverObjectsRequest<T, R> : AbstractLoggedInRequest<R, IDigitalKeySupportedCore>
        where T : RenritoObject
        where R : AbstractDiscoverObjectsResponse<T>, new()
    {
        private readonly string DEBUG_TAG = nameof(AbstractDiscoverObjectsRequest<T, R>);

        public event EventHandler<DiscoveredObjectEventArgs<T>> DiscoveredObject;

        internal AbstractDiscoverer Discoverer { get; set; }

        /// <summary>
        /// Serial numbers, advertised names and addresses share one list, so a device is skipped
        /// when either its name or its address already appears, whichever kind of value put it
        /// there.
        /// </summary>
        private readonly List<string> UniqueDeviceIdentifiers = new List<string>();

        /// <summary>
        /// Matches are deduplicated with T's own equality, so the same object reported twice is
        /// returned once.
        /// </summary>
        private readonly HashSet<T> discoveredObjects;

        /// <summary>
        /// Zero means unset, and ProcessRequest then replaces it with ten seconds.
        /// </summary>
        protected TimeSpan discoveryTimeout;

        /// <summary>
        /// When set, this wins over both the configured and the default timeout.
        /// </summary>
        public TimeSpan? OverrideDiscoveryDuration = null;

        protected AbstractDiscoverObjectsRequest()
        {
            this.discoveredObjects = new HashSet<T>();
        }

        public override RequestDependency[] GetRequestDependencies()
        {
            return new RequestDependency[1];
        }

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            if (!Core.NativeImplementations.IsBluetoothEnabled())
            {
                throw new SharedCore.Exceptions.SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.BluetoothNotEnabled);
            }

            await SharedCore.Device.DevicePermissions.CheckAndRequestBluetoothPermissionAsync(false);
        }

        protected override async Task<R> ProcessRequest()
        {
            // Cleared first so a reused request does not carry over objects or skip devices from
            // an earlier run.
            discoveredObjects.Clear();
            UniqueDeviceIdentifiers.Clear();

            Logger.Debug(DEBUG_TAG, "Time to discover!", nameof(ProcessRequest));

            if (Discoverer == null)
            {
                throw new DigitalKeyException(DigitalKeyErrorCode.Unknown, "No object discoverer created -- unable to process request");
            }

            // The handler is an async lambda, so the discoverer does not wait for the lookup to
            // finish before it carries on.
            Discoverer.DiscoveredDevice += async (sender, e) =>
            {
                await DidDiscoveredDevice(e);
            };

            // For example, an unset timeout becomes 10 seconds and a configured 30 seconds is
            // kept, but an override of 5 seconds replaces either one.
            if (discoveryTimeout.TotalSeconds == 0)
            {
                Logger.Debug(DEBUG_TAG, "Missing timeout for discovery -- using 10 seconds as default value", nameof(ProcessRequest));
                discoveryTimeout = new TimeSpan(0, 0, 10);
            }
            else
            {
                Logger.Debug(DEBUG_TAG, $"Using {discoveryTimeout.TotalSeconds} seconds as timeout, due to configuration.", nameof(ProcessRequest));
            }

            if (OverrideDiscoveryDuration != null)
            {
                Logger.Debug(DEBUG_TAG, $"Discovery timeout has been overridded using {OverrideDiscoveryDuration.Value.TotalSeconds} seconds as timeout instead.", nameof(ProcessRequest));
                discoveryTimeout = OverrideDiscoveryDuration.Value;
            }

            // Scan errors are only logged, so cleanup still runs and whatever was found before the
            // failure is still returned.
            try
            {
                await Discoverer.StartDiscovery(discoveryTimeout);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Exception discovering objects; {ex}", ex, nameof(ProcessRequest));
            }

            Logger.Debug(DEBUG_TAG, "Cleaning up discoverer", nameof(ProcessRequest));

            await Discoverer.CleanupDiscoverer();
            // Setting the event to null drops every subscriber, so a caller has to subscribe again
            // before reusing the request.
            DiscoveredObject = null;

            return new R()
            {
                DiscoveredObjects = discoveredObjects.ToArray()
            };
        }

        #region Cancellable

        public override bool IsCancellable()
        {
            return true;
        }

        /// <summary>
        /// The discoverer is stopped only when the base request accepts the cancel; otherwise the
        /// base result is returned unchanged.
        /// </summary>
        public override bool Cancel()
        {
            var canceled = base.Cancel();

            if (canceled == true)
            {
                if (Discoverer != null)
                {
                    Discoverer.CancelDiscovery();
                }

                return true;
            }

            return canceled;
        }

        #endregion

        /// <summary>
        /// Returns the known object for the advertised name and MAC address, or null when the
        /// device is unknown.
        /// </summary>
        protected abstract Task<T> FindMatchingObjectForDiscoveredProperties(string name, string macAddress);

        internal async Task DidDiscoveredDevice(DiscovererDiscoveredDeviceEventArgs e)
        {
            // A device is ignored if either identifier was recorded earlier in this run.
            if (UniqueDeviceIdentifiers.Contains(e.Name) || UniqueDeviceIdentifiers.Contains(e.DeviceAddress))
            {
                Logger.Info(DEBUG_TAG, $"Device already discovered this request, ignoring it! Name: {e.Name}. Address: {e.DeviceAddress}.", nameof(DidDiscoveredDevice));
                return;
            }

            // A device with neither a name nor an address cannot be matched or remembered, so no
            // event is raised for it.
            if (string.IsNullOrWhiteSpace(e.Name) && string.IsNullOrWhiteSpace(e.DeviceAddress))
            {
                Logger.Info(DEBUG_TAG, "Decive has no Serial or no Address. Ignoring!", nameof(DidDiscoveredDevice));
                return;
            }

            var foundObject = await FindMatchingObjectForDiscoveredProperties(e.Name, e.DeviceAddress);

            var foundEvent = new DiscoveredObjectEventArgs<T>()
            {
                Object = foundObject,
                RSSI = e.RSSI
            };

            if (foundObject != null)
            {
                Logger.Info(DEBUG_TAG, $"Matching object found! Name: {foundObject.SerialNumber}. Address: {foundObject.DeviceAddress}.", nameof(DidDiscoveredDevice));

                // Only matched objects reach the returned result; unknown devices only show up
                // through the event.
                discoveredObjects.Add(foundObject);

                foundEvent.SerialNumber = foundObject.SerialNumber;
                foundEvent.Address = foundObject.DeviceAddress;

                // Blank identifiers are not recorded, so they can never cause a later device to be
                // skipped.
                if (!string.IsNullOrWhiteSpace(foundObject.SerialNumber))
                {
                    UniqueDeviceIdentifiers.Add(foundObject.SerialNumber);
                }

                if (!string.IsNullOrWhiteSpace(foundObject.DeviceAddress))
                {
                    UniqueDeviceIdentifiers.Add(foundObject.DeviceAddress);
                }
            }
            else
            {
                // An unknown device is remembered by its raw name and address, so repeated
                // advertisements from it do not raise more events.
                Logger.Info(DEBUG_TAG, $"Device found, but it is unknown! Name: {e.Name}. Address: {e.DeviceAddress}.", nameof(DidDiscoveredDevice));

                foundEvent.SerialNumber = e.Name;
                foundEvent.Address = e.DeviceAddress;

                if (!string.IsNullOrWhiteSpace(e.Name))
                {
                    UniqueDeviceIdentifiers.Add(e.Name);
                }

                if (!string.IsNullOrWhiteSpace(e.DeviceAddress))
                {
                    UniqueDeviceIdentifiers.Add(e.DeviceAddress);
                }
            }

            // Raised for matched and unknown devices alike; the caller tells them apart by
            // checking whether Object is null.
            DiscoveredObject?.Invoke(this, foundEvent);
        }
    }

}
