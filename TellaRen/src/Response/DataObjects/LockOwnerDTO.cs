/*
 * Holds data about a lock owner, including its Bluetooth address, its external ID, its type and a
 * nested collection of owners under Locations.
 */
using System.Collections.Generic;

namespace TellaRen.Response.DataObjects
{

    public class LockOwnerDTO
    {
        private string fullname = string.Empty;
        private string lockBluetoothAddress = string.Empty;
        private string externalID = string.Empty;

        private LockOwnerType lockOwnerType;
        private LockOwnerDTOCollection entrances = new LockOwnerDTOCollection();

        public string ID { get; set; } = string.Empty;

        internal string Fullname { get => fullname; set => fullname = value; }
        public string LockBluetoothAddress { get => lockBluetoothAddress; set => lockBluetoothAddress = value; }
        public string ExternalID { get => externalID; set => externalID = value; }
        public LockOwnerType LockOwnerType { get => lockOwnerType; set => lockOwnerType = value; }
        /// <summary>
        /// The Locations property is backed by the entrances field. That field starts as an empty
        /// collection, but the setter can replace it, including with null.
        /// </summary>
        public LockOwnerDTOCollection Locations { get => entrances; set => entrances = value; }
    }

    public class LockOwnerDTOCollection : List<LockOwnerDTO>
    {
    }
}
