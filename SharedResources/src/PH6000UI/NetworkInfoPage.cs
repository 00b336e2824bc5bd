/*
 * Identifiers for the network info page and its server status button and list.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class NetworkInfoPage
    {
        public string Page => "com.renrito.Id.NetworkInfoPage";
        public string ServerStatusButton => "com.renrito.Id.ServerStatusButton";
        public string ServerStatusDropDownList => "com.renrito.Id.ServerStatusDropDownList";
    }
}
