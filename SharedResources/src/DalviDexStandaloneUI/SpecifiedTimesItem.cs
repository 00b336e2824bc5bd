/*
 * Gives one-value patterns for times rows; the ids say TimesItem, not SpecifiedTimesItem, and the
 * toggled and performed variants stack as prefixes like ServiceItem's.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class SpecifiedTimesItem
    {
        public string Item => "com.renrito.Id.TimesItem_{0}";
        public string ToggledTimesItem => "com.renrito.Id.ToggledTimesItem_{0}";
        public string PerformedTimesItem => "com.renrito.Id.PerformedTimesItem_{0}";
        public string ToggledPerformedTimesItem => "com.renrito.Id.ToggledPerformedTimesItem_{0}";
        public string TimesMinutesPicker => "com.renrito.Id.TimesMinutesPicker_{0}";
        public string TimesHoursPicker => "com.renrito.Id.TimesHoursPicker_{0}";
    }
}
