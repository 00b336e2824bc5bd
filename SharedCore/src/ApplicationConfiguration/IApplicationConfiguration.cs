/*
 * Supplies the device name, phone number, license key, bundled license key and
 * automatic-activation setting.
 */
namespace SharedCore.ApplicationConfiguration
{
    public interface IApplicationConfiguration
    {
        public string GetBundledLicenseKey();

        public string GetDeviceNameConfiguration();

        public string GetDevicePhonenumberConfiguration();

        public string GetLicenseKeyConfiguration();

        public bool GetAutoActivationConfiguration();
    }
}
