/*
 * Collection type for Lock objects with no added members.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockCollection : RenritoObjectCollection<Lock>
    {
    }
}
