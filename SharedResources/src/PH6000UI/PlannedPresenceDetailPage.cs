/*
 * Identifiers for the planned presence detail page: information segments, instructions and
 * resource rows.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class PlannedPresenceDetailPage
    {
        public string Page => "com.renrito.Id.PlannedPresencePage";
        public string ClientInformationSegment => "com.renrito.Id.ClientInformationSegment";
        public string LocationInformationSegment => "com.renrito.Id.LocationInformationSegment";
        /// <summary>
        /// Same value as DefaultAlarmDetailPage.UnlockMedinceCabinetButton.
        /// </summary>
        public string UnlockMedinceCabinetButton => "com.renrito.Id.UnlockMedinceCabinetButton";
        public string PrePresenceInstruction => "com.renrito.Id.PlannedPresencePreInstruction";
        public string PostPresenceInstruction => "com.renrito.Id.PlannedPresencePostInstruction";
        /// <summary>
        /// One-argument template; string.Format with 1 gives
        /// "com.renrito.Id.ResourcePresenceItem_1".
        /// </summary>
        public string PresenceResourceItem => "com.renrito.Id.ResourcePresenceItem_{0}";
    }
}
