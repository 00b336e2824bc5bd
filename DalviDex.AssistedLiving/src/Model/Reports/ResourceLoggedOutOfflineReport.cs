using System;
namespace DalviDex.AssistedLiving.Model.Reports
{
    /**
     * ResourceLoggedOutOfflineReport storage model object
     * Contains all fields from ResourceLoggedOutOfflineReport storage model.
     */
    public class ResourceLoggedOutOfflineReport : Report
    {
        /// <summary>
        /// Internal set, so only this assembly records the logout time.
        /// </summary>
        internal DateTime LoggedOutAt { get; set; }

        /**
         * Which Resource is logging out
         */
        internal string ResourceId { get; set; } = string.Empty;

    }
}
