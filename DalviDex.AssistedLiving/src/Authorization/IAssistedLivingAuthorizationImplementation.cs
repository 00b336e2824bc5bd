namespace DalviDex.AssistedLiving.Authorization
{
    /// <summary>
    /// Assisted living authorization implementation.
    /// </summary>
    public interface IAssistedLivingAuthorizationImplementation 
    {
        /// <summary>
        /// Returns the current assisted living authorization.
        /// </summary>
        IAssistedLivingAuthorization AssistedLiving { get; }                    
    }
}
