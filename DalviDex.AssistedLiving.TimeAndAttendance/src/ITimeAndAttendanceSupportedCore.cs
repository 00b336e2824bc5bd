using DalviDex.AssistedLiving.DigitalKey;

namespace DalviDex.AssistedLiving.TimeAndAttendance
{
    /// <summary>
    /// A core that also provides the time and attendance manager. The visit requests control locks
    /// as receipts, so it is a digital key core as well.
    /// </summary>
    public interface ITimeAndAttendanceSupportedCore : IDigitalKeySupportedCore
    {
        TimeAndAttendanceManager TimeAndAttendance { get; }
    }
}
