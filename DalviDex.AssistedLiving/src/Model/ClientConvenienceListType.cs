namespace DalviDex.AssistedLiving.Model
{
    /// <summary>
    /// The numbering starts at 1, so a default value of 0 matches no member.
    /// </summary>
    public enum ClientConvenienceListType
    {
		///<summary>
		/// Clients that are favourited by the assistant.
		///</summary>
        Favourite = 1,
		///<summary>
		/// Clients that are not favourited but the assistant has used within a specified time period.
		///</summary>
		LastVisited = 2,
		///<summary>
		/// Device internal use.
		///</summary>
        Unknown = 255
    }
}
