/*
 * Builds classic discoverers from filterMajorCoDs with a filter behaviour defaulting to
 * KeepWhenMatchingAny, and BLE discoverers from service UUIDs.
 */
namespace SharedCore.Discovery
{
    public interface IDiscovererFactory
    {
        AbstractDiscoverer GetClassicDiscoverer(int[] filterMajorCoDs, DiscovererFilterBehaviour filterBehaviour = DiscovererFilterBehaviour.KeepWhenMatchingAny);
        AbstractDiscoverer GetBleDiscoverer(string[] serviceUuids);
    }
}
