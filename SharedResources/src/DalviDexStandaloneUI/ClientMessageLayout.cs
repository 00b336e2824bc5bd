/*
 * Holds ids for the client message area and its items.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ClientMessageLayout
    {
        public string Layout => "com.renrito.Id.ClientMessageLayout";
        public string WriteClientMessageButton => "com.renrito.Id.WriteClientMessageButton";
        /// <summary>
        /// Equals ClientMessageItem minus its _{0} suffix, so it needs no formatting.
        /// </summary>
        public string EmptyClientMessageItem => "com.renrito.Id.ClientMessageItem";
        public string ClientMessageItem => "com.renrito.Id.ClientMessageItem_{0}";
    }
}
