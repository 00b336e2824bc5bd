/*
 * Holds ids for the conversations list: fixed ids for the page, its list, refresh, search and
 * offline state, and one-value patterns for each group header and resource row.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ConversationsPage
    {
        public string Page => "com.renrito.Id.ConversationsPage";
        public string EmptyState => "com.renrito.Id.ConversationsEmptyState";
        public string ResourceList => "com.renrito.Id.ResourceList";
        public string RefreshList => "com.renrito.Id.ResourceRefreshList";
        public string SeachBar => "com.renrito.Id.ConversationsSeachBar";
        public string OfflineStatusLabel => "com.renrito.Id.OfflineStatusLabel";
        /// <summary>
        /// Each _{0} pattern from here on is filled with string.Format and one value; the ids above
        /// are used as written.
        /// </summary>
        public string ResourceListGroupHeader => "com.renrito.Id.ResourceListGroupHeader_{0}";
        public string ResourceNameLabel => "com.renrito.Id.ResourceNameLabel_{0}";
        public string ResourceIdLabel => "com.renrito.Id.ResourceIdLabel_{0}";
        public string ResourceCallButton => "com.renrito.Id.ResourceCallButton_{0}";
        public string ResourceOnlineStatusIcon => "com.renrito.Id.ResourceOnlineStatusIcon_{0}";
        public string PhoneNumberOption => "com.renrito.Id.PhoneNumberOption_{0}";
    }
}
