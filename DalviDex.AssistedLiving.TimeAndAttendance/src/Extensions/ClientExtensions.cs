using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using ModelManager = DalviDex.AssistedLiving.TimeAndAttendance.Model.ModelManager;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Extensions
{
    /// <summary>
    /// Caches per-client lookups in the client's ObjectHolderCache, keyed by the result type, so
    /// each is fetched once until a refresh is requested.
    /// </summary>
    public static class ClientExtensions
    {
        public static async Task<NFCTag> ClientNFC(this Client client, ModelManager modelManager, bool doRefresh = false)
        {
            if (!client.ObjectHolderCache.ContainsKey(typeof(NFCTag)) || doRefresh)
            {
                var tag = await modelManager.GetNFCTagForClient(client.ObjectId).ConfigureAwait(false);
                client.ObjectHolderCache.TryRemove(typeof(NFCTag), out _);
                client.ObjectHolderCache.TryAdd(typeof(NFCTag), tag);
            }
            client.ObjectHolderCache.TryGetValue(typeof(NFCTag), out object result);
            // May return null: a client without a tag is cached as such.
            return result as NFCTag;
        }
    }
}
