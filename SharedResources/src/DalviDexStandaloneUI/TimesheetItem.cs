/*
 * Builds one-value timesheet row patterns by filling the status slot of Item and writing {1} back
 * as {0}.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class TimesheetItem
    {
        /// <summary>
        /// Takes status then index; for example Signed and 2 give
        /// com.renrito.Id.SignedTimesheetItem_2.
        /// </summary>
        public string Item => "com.renrito.Id.{0}TimesheetItem_{1}";
        /// <summary>
        /// For example, Rejected gives com.renrito.Id.RejectedTimesheetItem_{0}, which a caller
        /// formats again with the row value.
        /// </summary>
        public string RejectedItem => string.Format(Item, "Rejected", "{0}");
        public string PendingItem => string.Format(Item, "Pending", "{0}");
        public string AwaitingItem => string.Format(Item, "Awaiting", "{0}");
        public string UnsignedItem => string.Format(Item, "Unsigned", "{0}");
        public string SignedItem => string.Format(Item, "Signed", "{0}");
        public string CosignedItem => string.Format(Item, "Cosigned", "{0}");
    }
}
