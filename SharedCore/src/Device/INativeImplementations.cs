/*
 * Gathers platform-specific services behind one interface. These cover Bluetooth support and
 * control, memory, battery and OS details, install source, keyboard, audio playback, the phone
 * dialer, app overlays, Wi-Fi and wake locks, background mode and opening the store.
 */
using System.Threading.Tasks;
using SharedCore.Model;

namespace SharedCore.Device
{
    public interface INativeImplementations
    {
        bool IsBluetoothClassicSupported();

        bool IsBluetoothLESupported();

        bool IsBluetoothEnabled();

        MemoryInformation GetMemoryInfo();

        BatteryInformation GetBatteryInfo();

        OperatingSystemInformation GetOperatingSystem();

        public InstallationSourceType GetInstallationSourceType();

        string InstallerSourcePackageName();

        string GetInstallationSourceName();

        public void HideKeyboard();

        public Task<bool> PlayAudio(string audioAsset);

        bool SupportPhoneDialer();

        bool StartPhoneDialer(string phoneNumber);

        void ExitApplication();

        Task<bool> EnableBluetoothDiscoverableMode(int nbrOfSeconds);

        bool IsOverlayPermissionGranted();

        Task<bool> EnableAppOverlays();

        void SetWifiLock(bool state);

        void SetWakeLock(bool state);

        Task<bool> EnableBackgroundMode();

        Task<bool> DisableBackgroundMode();

        Task OpenAppInStore(string storeUrl);
    }

    /// <summary>
    /// The installation source reported by GetInstallationSourceType.
    /// </summary>
    public enum InstallationSourceType
    {
        Unknown,
        Debug,
        GooglePlay,
        AppleAppStore,
        AppleTestFlight,
        Manual,
        IsolatedStore,
        CompanyHub,
        AppCenter,

        // Other names the parts use.
        Google_Play = GooglePlay,
        /// <summary>
        /// Store, like Google_Play, shares GooglePlay's value, so all three compare equal and
        /// ToString may return any of these names.
        /// </summary>
        Store = GooglePlay
    }
}
