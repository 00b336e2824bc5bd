/*
 * Groups four communication catalogues: the administration message list and detail pages, plus the
 * communication and conversations pages, each created once with this object.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class Communication
    {
        public AdministrationInformationPage AdministrationInformationPage { get; } = new AdministrationInformationPage();
        public AdministrationMessagePage AdministrationMessagePage { get; } = new AdministrationMessagePage();
        public CommunicationPage CommunicationPage { get; } = new CommunicationPage();
        public ConversationsPage ConversationsPage { get; } = new ConversationsPage();
    }
}
