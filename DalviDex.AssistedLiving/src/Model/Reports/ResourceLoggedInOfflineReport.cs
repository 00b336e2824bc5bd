using System;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.Model.Reports
{
    /**
     * ResourceLoggedInOfflineReport storage model object
     * Contains all fields from ResourceLoggedInOfflineReport storage model.
     */
    public class ResourceLoggedInOfflineReport : Report
    {
        /**
        * Which Resource is logging in
        */
        internal string ResourceId { get; set; }

        /**
        * DateTime when logging in took place
        */
        internal DateTime LoggedInAt { get; set; }
    }
}
