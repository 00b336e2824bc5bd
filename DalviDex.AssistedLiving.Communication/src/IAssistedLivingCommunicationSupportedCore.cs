namespace DalviDex.AssistedLiving.Communication
{
    /// <summary>
    /// Core contract for hosts that include the communication module.
    /// </summary>
    public interface IAssistedLivingCommunicationSupportedCore : IAssistedLivingSupportedCore, SharedCore.ISharedCore
    {
        /// <summary>
        /// Entry point to communication related properties and features.
        /// </summary>
        CommunicationManager CommunicationManager { get; }
    }
}
