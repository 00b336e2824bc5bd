/*
 * Holds the image file names shared by the DalviDex apps as static read-only properties, each
 * returning a fixed .png name. Callers pass a name to the image loader, as the battery warning
 * popups do with LockBatteryWarnings and LockBatteryUnusable.
 */
namespace DalviDexSharedUI.Appearance
{
    /// <summary>
    /// Image file names of the DalviDex apps; the apps add their own in subclasses.
    /// </summary>
    public class DalviDexSharedImages
    {
        /// <summary>
        /// The constructor is protected, so the class can only be derived from. The names are
        /// static and need no instance.
        /// </summary>
        protected DalviDexSharedImages()
        {
        }

        /// <summary>
        /// Each property returns the bare file name with no folder, so where the image is found is
        /// up to the loader. Renaming an image asset means changing its string here.
        /// </summary>
        public static string BatteryChangeImage => "BatteryChange.png";
        public static string BatteryDisconnectionWhenInTroubleImage => "BatteryDisconnectionWhenInTrouble.png";
        public static string ButtonGreenLightImage => "ButtonGreenLight.png";
        public static string ButtonNoLightImage => "ButtonNoLight.png";
        public static string FirmwareUpgradeCompleteImage => "FirmwareUpgradeComplete.png";
        public static string FirmwareUpgradeConfirmation15min => "FirmwareUpgradeConfirmation15min.png";
        public static string FirmwareUpgradeConfirmation5min => "FirmwareUpgradeConfirmation5min.png";
        public static string FirmwareUpgradeQuestion15min => "FirmwareUpgradeQuestion15min.png";
        public static string FirmwareUpgradeQuestion5min => "FirmwareUpgradeQuestion5min.png";
        public static string GetLockAppCommunicationCloseImage => "LockAppCommunicationClose.png";
        public static string HcFlyoutLoggedOut => "HcFlyoutLoggedOut.png";
        public static string LockAppCommunicationImage => "LockAppCommunication.png";
        public static string LockBatteryUnusable => "LockBatteryUnusable.png";
        public static string LockBatteryWarnings => "LockBatteryWarnings.png";
        public static string NoDevicesImage => "NoDevices.png";
        public static string NoInternet => "NoInternet.png";
        public static string PressLockButtonGreenImage => "PressLockButtonGreen.png";
        public static string SearchLocks => "SearchLocks.png";
    }
}
