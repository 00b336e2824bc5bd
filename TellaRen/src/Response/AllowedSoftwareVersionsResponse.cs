using SharedCore.Response;

namespace TellaRen.Response
{
    /// <summary>
    /// Whether the running app version is one of the restricted ones: an obsolete version may not
    /// log in, a deprecated one may, with a warning.
    /// </summary>
    public class AllowedSoftwareVersionsResponse : AbstractResponse
    {
        public bool HasObsoleteVersion { get; set; }

        public bool HasDeprecatedVersion { get; set; }

        public AllowedSoftwareVersionsResponse() : base() { }
    }
}
