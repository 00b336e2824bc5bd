/*
 * Identifiers for the lock management page: its buttons, the battery change test popup and the
 * schedule-denied layout.
 */
namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class ManageLockPage
    {
        public string Page => "com.renrito.Id.ManageLockPage";
        public string ChangeBatteryButton => "com.renrito.Id.ChangeBatteryButton";
        /// <summary>
        /// The value has a dotted "ManageLock." segment, unlike its neighbours; lookups must use
        /// this exact string.
        /// </summary>
        public string CheckCriticalLockUpgradeButton => "com.renrito.Id.ManageLock.CheckCriticalLockUpgrateButton";
        public string BatteryChangeTestLockPopup => "com.renrito.Id.BatteryChangeTestLockPopup";
        public string StartDepassivationButton => "com.renrito.Id.BatteryDepassivationButton";
        /// <summary>
        /// Forwarded from the HomeCare shared root rather than created here.
        /// </summary>
        public LockAccessDeniedByScheduleLayout LockAccessDeniedByScheduleLayout => AutomationIds.HomeCare.DalviDexShared.LockAccessDeniedByScheduleLayout;
    }
}
