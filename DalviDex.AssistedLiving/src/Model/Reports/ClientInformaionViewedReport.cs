/*
 * Report entry recording that a resource viewed a client's information at a page path, with device
 * and organization ids; the class and its setters are internal, so only this assembly creates or
 * fills it.
 */
namespace DalviDex.AssistedLiving.Model.Reports
{
    internal class ClientInformaionViewedReport : Report
    {
        /**
         * ResourceId
         */
        public string ResourceId { get; internal set; } = string.Empty;

        /**
         * ClientId
         */
        public string ClientId { get; internal set; } = string.Empty;

        /**
         * PagePath
         */
        public string PagePath { get; internal set; } = string.Empty;

        /**
         * DeviceId
         */
        public string DeviceId { get; internal set; } = string.Empty;

        /**
         * OrganizationId
         */
        public string OrganizationId { get; internal set; } = string.Empty;

    }
}
