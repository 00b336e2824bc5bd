/*
 * Holds ids for one opened administration message; every id except Page needs string.Format, and
 * WrittenAtAndValidTo takes two values.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class AdministrationMessagePage
    {
        public string Page => "com.renrito.Id.AdministrationMessagePage";
        public string PrimarySender => "com.renrito.Id.PrimarySender_{0}";
        public string SecondarySender => "com.renrito.Id.SecondarySender_{0}";
        public string WrittenAtAndValidTo => "com.renrito.Id.WrittenAtAndValidTo_{0}_{1}";
        public string Message => "com.renrito.Id.Message_{0}";
    }
}
