/*
 * Report entry holding a device id, an app version and when it was updated.
 */
using System;
namespace DalviDex.AssistedLiving.Model.Reports
{
    public class AppVersionReport : Report
    {
        public DateTime UpdatedAt { get; set; }
        public string DeviceId { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;

    }
}
