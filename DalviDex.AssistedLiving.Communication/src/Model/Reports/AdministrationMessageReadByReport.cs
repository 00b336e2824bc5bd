/*
 * A report recording that a resource read an administration message. It is the only report type
 * CommunicationModelManager stores or removes, and both ids default to empty.
 */
#region ---------- Using Directives ----------------------------------------------------------- //

using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Model.Reports;
#endregion

namespace DalviDex.AssistedLiving.Communication.Model.Reports
{
    public class AdministrationMessageReadByReport : Report
    {
        public string MessageId { get; set; } = string.Empty;

        public string ResourceId { get; set; } = string.Empty;
    }
}
