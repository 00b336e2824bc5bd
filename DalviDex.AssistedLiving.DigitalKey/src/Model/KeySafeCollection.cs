using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Collection of key safes.
    /// </summary>
    public class KeySafeCollection : RenritoObjectHolderCollection<KeySafe>
    {
    }
}
