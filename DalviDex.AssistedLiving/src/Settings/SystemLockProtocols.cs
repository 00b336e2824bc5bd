namespace DalviDex.AssistedLiving.Settings
{
    /// <summary>
    /// Different credentials used to sign in and out of clients with. 
    /// </summary>
    public enum SystemLockProtocols
    {
		/// <summary>
		/// Unkown at 255 marks a value that could not be resolved.
		/// </summary>
		Tyra = 0,
		Mixed = 1,
		AccessV2 = 2,
		// No lock protocol in use (the PI flyout hides help-a-friend for it).
		SLP_None = 254,
		Unkown = 255
	}
}
