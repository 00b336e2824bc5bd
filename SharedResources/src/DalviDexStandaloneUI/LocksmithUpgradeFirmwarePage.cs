/*
 * Extends the inherited firmware list ids with the page id for the upgrade screen and two fixed
 * upgrade-option ids, none of which takes an argument.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class LocksmithUpgradeFirmwarePage : FirmwarePage
    {
        public string Page => "com.renrito.Id.LocksmithUpgradeFirmwarePage";
        public string B3FotaFirmwareUpgradeOption => "com.renrito.Id.B3FotaFirmwareUpgradeOption";
        public string LegacyFirmwareUpgradeOption => "com.renrito.Id.LegacyFirmwareUpgradeOption";
    }
}
