/*
 * Holds ids for the administration message list page; the per-message ids take two values.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class AdministrationInformationPage
    {
        public string Page => "com.renrito.Id.AdministrationInformationPage";
        public string EmptyState => "com.renrito.Id.EmptyState";
        public string MessageList => "com.renrito.Id.MessageList";
        public string RefreshList => "com.renrito.Id.MessagesRefreshList";
        /// <summary>
        /// This is the two-slot form; AdministrationMessagePage.Message uses the same prefix with
        /// one slot.
        /// </summary>
        public string Message => "com.renrito.Id.Message_{0}_{1}";
        public string UnreadIcon => "com.renrito.Id.UnreadIcon_{0}_{1}";
        public string ReadIcon => "com.renrito.Id.ReadIcon_{0}_{1}";
    }
}
