/*
 * Groups the client list, client detail and location detail catalogues, each created once with
 * this object.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class DigitalKeyManagement
    {
        public ClientDetailPage ClientDetailPage { get; } = new ClientDetailPage();
        public ClientsPage ClientsPage { get; } = new ClientsPage();
        public LocationDetailPage LocationDetailPage { get; } = new LocationDetailPage();
    }
}
