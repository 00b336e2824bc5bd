/*
 * Collects one instance of each PI digital key management page, so tests reach identifiers by
 * path, for example ClientsListPage.PageId. Each instance is created together with the aggregate.
 * The properties are get-only, so an instance is never replaced after construction.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class DigitalKeyManagementPI
    {
        public AbstractDalviDexPIBasePage AbstractDalviDexPIBasePage { get; } = new AbstractDalviDexPIBasePage();
        public ClientsListPage ClientsListPage { get; } = new ClientsListPage();
        public LocationDetailPage LocationDetailPage { get; } = new LocationDetailPage();
        public MainPage MainPage { get; } = new MainPage();
        public LoadingPage LoadingPage { get; } = new LoadingPage();
        public SearchDevicePage SearchDevicePage { get; } = new SearchDevicePage();
        public SelectedClientPage SelectedClientPage { get; } = new SelectedClientPage();
        public SplashPage SplashPage { get; } = new SplashPage();
    }
}
