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
        // Names the app pages use for these categories, and the categories only they use.
        CLIENT = ClientLock, Client = ClientLock, ClientDoor = ClientLock,
        LOCATION = LocationLock, Location = LocationLock, ContainerDoor = LocationLock,
        KEYSAFE = KeySafeLock,
        MEDICINECABINET = MedicineCabinetLock, MedicineCabinet = MedicineCabinetLock, Cabinet = MedicineCabinetLock,
        Staff = 4, Combined = 5, MultipleClients = 6, ClientRoom = 7,
        Unknown = 255
    }
}
