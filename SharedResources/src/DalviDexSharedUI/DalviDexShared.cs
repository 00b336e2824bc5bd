/*
 * Root of the DalviDex shared identifiers. It holds two warning popup identifiers as literals and
 * one instance of each shared page, popup or item. Each instance is created with the root and
 * exposed through a get-only property. Pages elsewhere in this document forward DeviceControlItem,
 * ClientItem and LockAccessDeniedByScheduleLayout through AutomationIds.HomeCare.DalviDexShared or
 * AutomationIds.PI.DalviDexShared, so a value changed in those classes reaches every page that
 * forwards it.
 */
namespace SharedResources.AutomationIds.DalviDexSharedUI
{
    public class DalviDexShared
    {
        public string CriticalBatteryLocksWarningPopup => "com.renrito.Id.CriticalBatteryLocksWarningPopup";
        public string DischargedBatteryLocksWarningPopup => "com.renrito.Id.DischargedBatteryLocksWarningPopup";
        public HelpMyFriendPage HelpMyFriendPage { get; } = new HelpMyFriendPage();
        public ManageLockPage ManageLockPage { get; } = new ManageLockPage();
        public PerformFirmwareUpgradePopup PerformFirmwareUpgradePopup { get; } = new PerformFirmwareUpgradePopup();
        public PerformRegistrationPage PerformRegistrationPage { get; } = new PerformRegistrationPage();
        public SelectLockToManagePage SelectLockToManagePage { get; } = new SelectLockToManagePage();
        /// <summary>
        /// Its values are format templates: Item needs two arguments, LockOperationButton and
        /// BatteryStatuslayout need three.
        /// </summary>
        public DeviceControlItem DeviceControlItem { get; } = new DeviceControlItem();
        /// <summary>
        /// Item needs one argument; the icon templates need two.
        /// </summary>
        public ClientItem ClientItem { get; } = new ClientItem();
        public LockAccessDeniedByScheduleLayout LockAccessDeniedByScheduleLayout { get; } = new LockAccessDeniedByScheduleLayout();
        public LockControlFailedActionsheetQuestionPopupPage LockControlFailedActionsheetQuestionPopupPage { get; } = new LockControlFailedActionsheetQuestionPopupPage();
    }
}
