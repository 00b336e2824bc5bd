using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Model
{
    /// <summary>
    /// Caches the client's messages in the client's ObjectHolderCache, keyed by the collection
    /// type, so they are read once until a refresh is requested.
    /// </summary>
    public static class ClientExtensions
    {
        public static async Task<ClientMessageCollection> GetClientMessages(this Client client, ModelManager modelManager, bool doRefresh = false)
        {
            if (!client.ObjectHolderCache.ContainsKey(typeof(ClientMessageCollection)) || doRefresh)
            {
                var messages = await modelManager.GetClientMessagesByClientId(client.ObjectId).ConfigureAwait(false);
                client.ObjectHolderCache.TryRemove(typeof(ClientMessageCollection), out _);
                client.ObjectHolderCache.TryAdd(typeof(ClientMessageCollection), messages);
            }
            client.ObjectHolderCache.TryGetValue(typeof(ClientMessageCollection), out object result);
            return result as ClientMessageCollection ?? new ClientMessageCollection();
        }
    }
}
