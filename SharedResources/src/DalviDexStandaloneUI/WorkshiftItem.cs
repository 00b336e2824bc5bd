/*
 * Gives one-value patterns for planned, ended planned and performed workshifts, while Item is a
 * fixed id with no suffix.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class WorkshiftItem
    {
        public string EndedPlannedWorkshiftItem => "com.renrito.Id.EndedPlannedWorkshift_{0}";
        public string PerformedWorkshiftItem => "com.renrito.Id.PerformedWorkshift_{0}";
        public string PlannedWorkshiftItem => "com.renrito.Id.PlannedWorkshift_{0}";
        public string Item => "com.renrito.Id.Workshift";
    }
}
