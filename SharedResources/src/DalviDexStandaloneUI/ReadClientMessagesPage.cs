/*
 * Holds the fixed delete and leave button ids of the client message reading page.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ReadClientMessagesPage
    {
        public string DeleteClientMessageButton => "com.renrito.Id.DeleteClientMessageButton";
        public string LeaveClientMessageButton => "com.renrito.Id.LeaveClientMessageButton";
    }
}
