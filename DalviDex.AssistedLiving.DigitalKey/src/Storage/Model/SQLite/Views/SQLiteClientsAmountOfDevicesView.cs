/*
 * Carries one result row of the per-client device count query, whose column aliases match these
 * property names. MapToModel copies all seven values into a ClientsAmountOfDevicesView, and
 * MapFromModel copies them back. Unlike the table rows, it implements IMappedModelObject directly,
 * so no base mapping runs first and both methods fail only on a wrong model type.
 */
using SharedCore.Model.Mapper;
using DalviDex.AssistedLiving.DigitalKey.Model.Views;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Views
{
    /// <summary>
    /// One result row of the raw query in SQLiteStorage.GetClientsAmountOfDevicesView; the
    /// property names are the column aliases of that query. It is no table.
    /// </summary>
    internal class SQLiteClientsAmountOfDevicesView : IMappedModelObject
    {
        public string ClientId { get; set; } = string.Empty;

        public string ClientExternalId { get; set; } = string.Empty;

        /// <summary>
        /// The query wraps every count in ifnull, so a client with no devices of a kind arrives
        /// with 0 here rather than NULL.
        /// </summary>
        public int LockCount { get; set; }

        public int LocationCount { get; set; }

        public int KeysafeCount { get; set; }

        /// <summary>
        /// Holds the distinct medicine cabinet count from the client medicine cabinet mappings,
        /// just as KeysafeCount holds the distinct key safe count from the client key safe
        /// mappings.
        /// </summary>
        public int MedicCount { get; set; }

        public int BluetoothTagCount { get; set; }

        public bool MapFromModel(object modelObject)
        {
            if (modelObject is ClientsAmountOfDevicesView view)
            {
                ClientId = view.ClientId;
                ClientExternalId = view.ClientExternalId;
                LockCount = view.LockCount;
                LocationCount = view.LocationCount;
                KeysafeCount = view.KeysafeCount;
                MedicCount = view.MedicCount;
                BluetoothTagCount = view.BluetoothTagCount;
                return true;
            }

            return false;
        }

        public bool MapToModel(object modelObject)
        {
            if (modelObject is ClientsAmountOfDevicesView view)
            {
                view.ClientId = ClientId;
                view.ClientExternalId = ClientExternalId;
                view.LockCount = LockCount;
                view.LocationCount = LocationCount;
                view.KeysafeCount = KeysafeCount;
                view.MedicCount = MedicCount;
                view.BluetoothTagCount = BluetoothTagCount;
                return true;
            }

            return false;
        }
    }
}
