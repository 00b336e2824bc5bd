
/*
 * Schedule kinds, of which Organization, as 0, is the only one.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public enum LockAccessScheduleType
    {
        Organization = 0
        
    }
}
