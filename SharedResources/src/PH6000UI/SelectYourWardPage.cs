/*
 * Identifiers for ward selection: the page, a select-all switch, an apply button and per-ward
 * switches.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class SelectYourWardPage
    {
        public string Page => "com.renrito.Id.SelectWardPage";
        public string SelectAllWardsSwitch => "com.renrito.Id.SelectAllWardsSwitch";
        public string ApplyWardsButton => "com.renrito.Id.ApplyWardsButton";
        /// <summary>
        /// One-argument template for each ward switch.
        /// </summary>
        public string WardSwitchItem => "com.renrito.Id.WardSwitchItem_{0}";
    }
}
