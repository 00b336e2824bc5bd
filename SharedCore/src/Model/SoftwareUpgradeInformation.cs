/*
 * Plain holder for upgrade details. Both version properties start as default SoftwareVersion
 * instances with IsValid false and the strings start empty, so no property is initially null.
 */
using SharedCore.Device;

namespace SharedCore.Model
{
    public class SoftwareUpgradeInformation
    {
        public bool VersionAvailable { get; set; }

        public InstallationSourceType UpdateType { get; set; }

        public string DownloadURL { get; set; } = string.Empty;

        public SoftwareVersion CurrentVersion { get; set; } = new SoftwareVersion();

        public SoftwareVersion Version { get; set; } = new SoftwareVersion();

        public string AvailableVersionReleaseNotes { get; set; } = string.Empty;
    }
}
