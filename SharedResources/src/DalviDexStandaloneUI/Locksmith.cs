/*
 * Groups the locksmith catalogues; most properties drop the Locksmith prefix of their type, so
 * DetailPage holds a LocksmithDetailPage. Tabs.LockSmithHandleFirmwarePageTab gives a tab position
 * for the firmware-handling page.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class Locksmith
    { 
        public LockSettingsPage LockSettingsPage { get; } = new LockSettingsPage();
        public LocksmithDetailPage DetailPage { get; } = new LocksmithDetailPage();
        public LocksmithHandleFirmwarePage HandleFirmwarePage { get; } = new LocksmithHandleFirmwarePage();
        public LocksmithStartPage StartPage { get; } = new LocksmithStartPage();
        public LocksmithUpgradeFirmwarePage UpgradeFirmwarePage { get; } = new LocksmithUpgradeFirmwarePage();
        public FirmwarePage FirmwarePage { get; } = new FirmwarePage();
    }
}
