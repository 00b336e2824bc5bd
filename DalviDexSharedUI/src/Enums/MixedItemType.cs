namespace DalviDexSharedUI.Enums
{
    /// <summary>
    /// What a row of a mixed search result stands for.
    /// </summary>
    public enum MixedItemType
    {
        Client,
        Location,
        MedicineCabinet,
        Lock
    }
}
