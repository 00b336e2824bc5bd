/*
 * Lazily loads and caches the locations, key safes, medicine cabinets and Bluetooth tag that
 * belong to a client. Each method keys the client's ObjectHolderCache by its result type and asks
 * the ModelManager only when no entry exists or a refresh is requested. It then reads the entry
 * back from the cache. The medicine cabinet query also needs the Digital Key authorization.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;
using ModelManager = DalviDex.AssistedLiving.DigitalKey.Model.ModelManager;

namespace DalviDex.AssistedLiving.DigitalKey.Extensions
{
    public static class ClientExtensions
    {

        public static async Task<LocationCollection> ClientLocations(this Client client, ModelManager modelManager, bool doRefresh = false)
        {
            // When doRefresh is false, whatever is cached is returned, even an empty collection
            // from an earlier load.
            if (!client.ObjectHolderCache.ContainsKey(typeof(LocationCollection)) || doRefresh)
            {
                var locations = await modelManager.GetLocationsForClient(client.ObjectId).ConfigureAwait(false);
                // Removing before adding replaces the entry, since TryAdd alone would keep the old
                // value. If another caller adds an entry between these two calls, TryAdd fails and
                // that caller's value is the one read back below.
                client.ObjectHolderCache.TryRemove(typeof(LocationCollection), out _);
                client.ObjectHolderCache.TryAdd(typeof(LocationCollection), locations);
            }
            client.ObjectHolderCache.TryGetValue(typeof(LocationCollection), out object? result);
            // A missing entry, or one of another type, gives a new empty collection rather than
            // null.
            return result as LocationCollection ?? new LocationCollection();
        }

        public static async Task<KeySafeCollection> ClientKeySafes(this Client client, ModelManager modelManager, bool doRefresh = false)
        {
            if (!client.ObjectHolderCache.ContainsKey(typeof(KeySafeCollection)) || doRefresh)
            {
                var keySafes = await modelManager.GetKeySafesForClient(client.ObjectId).ConfigureAwait(false);
                client.ObjectHolderCache.TryRemove(typeof(KeySafeCollection), out _);
                client.ObjectHolderCache.TryAdd(typeof(KeySafeCollection), keySafes);
            }
            client.ObjectHolderCache.TryGetValue(typeof(KeySafeCollection), out object? result);
            return result as KeySafeCollection ?? new KeySafeCollection();
        }

        public static async Task<MedicineCabinetCollection> ClientMedicineCabinets(this Client client, ModelManager modelManager, Authorization.IDigitalKeyAuthorization authorization, bool doRefresh = false)
        {
            if (!client.ObjectHolderCache.ContainsKey(typeof(MedicineCabinetCollection)) || doRefresh)
            {
                var cabinets = await modelManager.GetMedicineCabinetsForClient(client.ObjectId, authorization).ConfigureAwait(false);
                client.ObjectHolderCache.TryRemove(typeof(MedicineCabinetCollection), out _);
                client.ObjectHolderCache.TryAdd(typeof(MedicineCabinetCollection), cabinets);
            }
            client.ObjectHolderCache.TryGetValue(typeof(MedicineCabinetCollection), out object? result);
            return result as MedicineCabinetCollection ?? new MedicineCabinetCollection();
        }

        public static async Task<BluetoothTag?> ClientBluetoothTag(this Client client, ModelManager modelManager, bool doRefresh = false)
        {
            if (!client.ObjectHolderCache.ContainsKey(typeof(BluetoothTag)) || doRefresh)
            {
                var tag = await modelManager.GetBluetoothTagForClient(client.ObjectId).ConfigureAwait(false);
                client.ObjectHolderCache.TryRemove(typeof(BluetoothTag), out _);
                client.ObjectHolderCache.TryAdd(typeof(BluetoothTag), tag);
            }
            client.ObjectHolderCache.TryGetValue(typeof(BluetoothTag), out object? result);
            // Unlike the collection methods, this one has no empty fallback, so callers must
            // handle null.
            return result as BluetoothTag;
        }
    }
}
