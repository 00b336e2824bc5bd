/*
 * Base for device discoverers: subclasses implement a timed discovery and its cancellation, and
 * report each device found through OnDiscoveredDevice. That method uppercases the address and
 * name, then raises DiscoveredDevice. CleanupDiscoverer detaches every subscriber.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;

namespace SharedCore.Discovery
{
   public class DiscovererDiscoveredDeviceEventArgs : EventArgs
    {
        public string DeviceAddress { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int RSSI { get; set; } = -1;
    }

    public abstract class AbstractDiscoverer
    {
        protected TimeoutGuard discoveryTimeoutGuard;

        public abstract Task<bool> StartDiscovery(TimeSpan timeout);
        public abstract void CancelDiscovery();

        public event EventHandler<DiscovererDiscoveredDeviceEventArgs> DiscoveredDevice;

        /// <summary>
        /// Changes the passed args in place, so the caller and every handler see the uppercased
        /// values, and comparisons between addresses ignore case.
        /// </summary>
        protected virtual void OnDiscoveredDevice(DiscovererDiscoveredDeviceEventArgs data)
        {
            // Use uppercase, for comparing device addresses.
            data.DeviceAddress = data.DeviceAddress.ToUpper();
            data.Name = data.Name.ToUpper();

            // Trigger event for serverconnection.
            DiscoveredDevice?.Invoke(this, data);
        }

        public virtual Task<bool> CleanupDiscoverer()
        {
            Logger.Debug("AbstractDiscoverer", $"Cleaning up discoverer");

            // Setting the event to null drops every handler, so devices reported after cleanup
            // reach no one until handlers subscribe again.
            DiscoveredDevice = null;
            return Task.FromResult(true);
        }
    }
}
