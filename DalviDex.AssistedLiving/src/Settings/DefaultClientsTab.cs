namespace DalviDex.AssistedLiving.Settings
{
    /// <summary>
    /// The Tab the client list is selected when launching the app.
    /// </summary>
    public enum DefaultClientsTab {
        /// <summary>
        /// The stored value picks the tab shown at launch.
        /// </summary>
        Clients = 0,
        VisitedClients = 1,
        SearchLock = 2
    }
}
