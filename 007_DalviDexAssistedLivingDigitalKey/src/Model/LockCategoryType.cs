using SQLite;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Unknown is 255, set apart from the other values.
    /// </summary>
    public enum LockCategoryType
    {
        ClientLock = 0,
        LocationLock = 1,
        KeySafeLock = 2,
        MedicineCabinetLock = 3,
        Unknown = 255
    }
}
