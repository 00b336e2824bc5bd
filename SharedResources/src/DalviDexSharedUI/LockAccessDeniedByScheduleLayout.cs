/*
 * Holds the layout identifier; its value reads LockDeniedBySchedule, so match it exactly as
 * written.
 */
namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class LockAccessDeniedByScheduleLayout
    {
        public string Layout => "com.renrito.Id.LockDeniedByScheduleLayout";
    }
}
