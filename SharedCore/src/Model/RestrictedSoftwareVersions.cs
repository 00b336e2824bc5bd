/*
 * Pairs two software versions, each starting as an unset SoftwareVersion with IsValid false rather
 * than null.
 */
namespace SharedCore.Model
{
    public class RestrictedSoftwareVersions
    {
        public SoftwareVersion DeprecatedVersion { get; set; } = new SoftwareVersion();

        public SoftwareVersion ObsoleteVersion { get; set; } = new SoftwareVersion();
    }
}
