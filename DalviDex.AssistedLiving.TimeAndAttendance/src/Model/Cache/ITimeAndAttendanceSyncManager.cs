using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model.Cache
{
    /// <summary>
    /// Sync contract. Modules whose own data needs the time and attendance cache (services, tasks
    /// and categories) answer OnExternalCacheDependecy with true, so that cache is synced even
    /// when time and attendance itself is not permitted.
    /// </summary>
    public interface ITimeAndAttendanceSyncManager
    {
        event TimeAndAttendanceManager.AsyncEventHandler<bool> OnExternalCacheDependecy;

        Task SyncPlannedWorkshifts();
    }
}
