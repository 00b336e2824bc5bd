/*
 * Format templates for list rows, each taking two arguments. For example, string.Format(AlarmItem,
 * 3, 1) gives "com.renrito.Id.AlarmItem_3_1".
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class AlarmDataItem
    {
        //----------------------------------------------------------------------
        // Constants.
        //----------------------------------------------------------------------

        public string AlarmItem => "com.renrito.Id.AlarmItem_{0}_{1}";
        /// <summary>
        /// Uses the same two-argument pattern as AlarmItem, with a different prefix.
        /// </summary>
        public string PlannedPresenceItem => "com.renrito.Id.PlannedPresenceItem_{0}_{1}";
    }
}
