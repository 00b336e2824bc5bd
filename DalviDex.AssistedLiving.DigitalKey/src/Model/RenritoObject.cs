using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Base of the devices a holder (client, location, key safe, medicine cabinet) can have:
    /// locks and Bluetooth tags. Discovery matches them by serial number or device address.
    /// </summary>
    public abstract class RenritoObject : IdentifiableObject
    {
        public abstract RenritoObjectType GetRenritoObjectType();

        public string SerialNumber { get; set; } = string.Empty;

        public string DeviceAddress { get; set; } = string.Empty;

        /// <summary>
        /// Shown under the serial number in the app's lock lists; the backend sends none for locks.
        /// </summary>
        public string Description { get; set; } = string.Empty;
    }

    public class RenritoObjectCollection<T> : IdentifiableObjectCollection<T> where T : RenritoObject, new()
    {
    }
}
