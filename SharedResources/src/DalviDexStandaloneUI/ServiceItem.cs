/*
 * Gives one-value patterns for service rows: four row variants combining toggled and provided, and
 * pickers for status, quantity, hours and minutes.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ServiceItem
    {
        public string Item => "com.renrito.Id.ServiceItem_{0}";
        public string ToggledServiceItem => "com.renrito.Id.ToggledServiceItem_{0}";
        public string ProvidedServiceItem => "com.renrito.Id.ProvidedServiceItem_{0}";
        /// <summary>
        /// Toggled and Provided stack as prefixes, giving ToggledProvidedServiceItem_{0}.
        /// </summary>
        public string ToggledProvidedServiceItem => "com.renrito.Id.ToggledProvidedServiceItem_{0}";
        public string ServiceStatusPicker => "com.renrito.Id.ServiceStatusPicker_{0}";
        public string ServiceQuantityPicker => "com.renrito.Id.ServiceQuantityPicker_{0}";
        public string ServiceHoursPicker => "com.renrito.Id.ServiceHoursPicker_{0}";
        public string ServiceMinutesPicker => "com.renrito.Id.ServiceMinutesPicker_{0}";
    }
}
