
/*
 * Result of a schedule access check: Granted and its aliases are 0, while denial by schedule is 1
 * and denial by unverifiable time is 2.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public enum LockAccessScheduleState
    {
        Granted = 0,
        Allowed = Granted,
        DeniedAccordningToSchedule = 1,
        DeniedUnableToVerifyTime = 2,
        // Names the app pages use.
        InSchedule = Granted, OutOfSchedule = DeniedAccordningToSchedule, RequiresPairing = DeniedUnableToVerifyTime
    }
}
