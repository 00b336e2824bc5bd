/*
 * Collection type for LockAccessSchedule objects with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockAccessScheduleCollection : IdentifiableObjectCollection<LockAccessSchedule>
    {
    }
}
