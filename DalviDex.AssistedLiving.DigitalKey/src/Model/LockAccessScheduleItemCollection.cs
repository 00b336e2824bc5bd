/*
 * Collection type for LockAccessScheduleItem entries with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal class LockAccessScheduleItemCollection : BaseObjectCollection<LockAccessScheduleItem>
    {
    }
}
