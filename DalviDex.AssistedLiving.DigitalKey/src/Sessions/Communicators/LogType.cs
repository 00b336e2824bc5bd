/*
 * Eight log kinds. Attempt logs 0 to 3 take values 0 to 3, and success logs 0 to 3 take values 4
 * to 7.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators
{
    internal enum LogType
    {
            AttemptLog0,
            AttemptLog1,
            AttemptLog2,
            AttemptLog3,
            SuccessLog0,
            SuccessLog1,
            SuccessLog2,
            SuccessLog3
    }
}
