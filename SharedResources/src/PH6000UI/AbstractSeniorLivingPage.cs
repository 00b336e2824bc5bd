/*
 * Identifiers found on senior living pages: alarm buttons, the connection-lost segment and two
 * icons. DefaultAlarmDetailPage inherits all of them.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class AbstractSeniorLivingPage
    {
        public string AssistanceAlarmButton => "com.renrito.Id.AssistanceAlarmButton";
        public string EmergencyAlarmButton => "com.renrito.Id.EmergencyAlarmButton";
        public string ConnectionLostSegment => "com.renrito.Id.ConnectionLostSegment";
        /// <summary>
        /// This value and UnlockIcon use an uppercase "ID" prefix; a case-sensitive lookup must
        /// keep it.
        /// </summary>
        public string MoreIcon => "com.renrito.ID.MoreIcon";
        public string UnlockIcon => "com.renrito.ID.UnlockIcon"; 
    }
}
