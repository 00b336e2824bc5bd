/*
 * Identifiers for the senior living main page, with the alarm row templates forwarded from
 * CommonSeniorLiving.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class MainPage
    {
        public string Page => "com.renrito.Id.RenritoMainPage";
        /// <summary>
        /// The prefix is "renrito.com.Id", reversed from the others; match it exactly.
        /// </summary>
        public string ActivityActiveButton => "renrito.com.Id.ActiveActivitySegment";
        public string AlarmRepeaterList => "com.renrito.Id.AlarmRepeaterList";
        public AlarmDataItem AlarmDataItem => AutomationIds.SeniorLiving.CommonSeniorLiving.AlarmDataItem;
    }
}
