/*
 * Supplies automation-id patterns for activity list rows. One four-slot pattern is filled in part
 * for each state and each client or resource kind, leaving two placeholders for the caller to fill
 * later. The flag ids below take one value, so they need a single string.Format call. Each
 * property is recomputed on every read, and nothing is stored.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class ActivityItem
    {
        /// <summary>
        /// Slots are state, kind, then two caller values, and the state is joined straight to the
        /// kind, so Ongoing and ClientActivity give OngoingClientActivityItem. Adding a slot here
        /// makes every string.Format call below throw FormatException, since each passes only four
        /// arguments.
        /// </summary>
        public string Item => "com.renrito.Id.{0}{1}Item_{2}_{3}";

        /// <summary>
        /// Fills state and kind, and writes {0} and {1} back as text, giving
        /// com.renrito.Id.PlannedClientActivityItem_{0}_{1}; callers format again with two values.
        /// </summary>
        public string PlannedClientActivityItem => string.Format(Item, "Planned", "ClientActivity", "{0}", "{1}");
        /// <summary>
        /// Reported variants put Reported straight after the state word, so OngoingReported yields
        /// com.renrito.Id.OngoingReportedClientActivityItem_{0}_{1}.
        /// </summary>
        public string OngoingClientActivityItem => string.Format(Item, "Ongoing", "ClientActivity", "{0}", "{1}");
        public string OngoingReportedClientActivityItem => string.Format(Item, "OngoingReported", "ClientActivity", "{0}", "{1}");
        public string EndedClientActivityItem => string.Format(Item, "Ended", "ClientActivity", "{0}", "{1}");
        public string EndedReportedClientActivityItem => string.Format(Item, "EndedReported", "ClientActivity", "{0}", "{1}");
        public string DeclinedClientActivityItem => string.Format(Item, "Declined", "ClientActivity", "{0}", "{1}");
        public string DeclinedReportedClientActivityItem => string.Format(Item, "DeclinedReported", "ClientActivity", "{0}", "{1}");
        public string ValidationFailureClientActivityItem => string.Format(Item, "ValidationFailure", "ClientActivity", "{0}", "{1}");

        /// <summary>
        /// These are the same states as the client rows, with ResourceActivity as the kind; for
        /// example, Declined gives com.renrito.Id.DeclinedResourceActivityItem_{0}_{1}.
        /// </summary>
        public string PlannedResourceActivityItem => string.Format(Item, "Planned", "ResourceActivity", "{0}", "{1}");
        public string OngoingResourceActivityItem => string.Format(Item, "Ongoing", "ResourceActivity", "{0}", "{1}");
        public string OngoingReportedResourceActivityItem => string.Format(Item, "OngoingReported", "ResourceActivity", "{0}", "{1}");
        public string EndedResourceActivityItem => string.Format(Item, "Ended", "ResourceActivity", "{0}", "{1}");
        public string EndedReportedResourceActivityItem => string.Format(Item, "EndedReported", "ResourceActivity", "{0}", "{1}");
        public string DeclinedResourceActivityItem => string.Format(Item, "Declined", "ResourceActivity", "{0}", "{1}");
        public string DeclinedReportedResourceActivityItem => string.Format(Item, "DeclinedReported", "ResourceActivity", "{0}", "{1}");
        public string ValidationFailureResourceActivityItem => string.Format(Item, "ValidationFailure", "ResourceActivity", "{0}", "{1}");

        /// <summary>
        /// These flag ids take one value and use the fixed prefix ClientActivityItem with no state
        /// word, so one pattern serves a row in any state; no resource-kind versions exist here.
        /// </summary>
        public string ClientActivityItemTravelTime => "com.renrito.Id.ClientActivityItem_{0}_TravelTime";
        public string ClientActivityItemHasClientMessages => "com.renrito.Id.ClientActivityItem_{0}_HasClientMessages";
        public string ClientActivityItemHasQRCode => "com.renrito.Id.ClientActivityItem_{0}_HasQRCode";
        public string ClientActivityItemHasNfc => "com.renrito.Id.ClientActivityItem_{0}_HasNfc";
        public string ClientActivityItemHasMedicalCabinet => "com.renrito.Id.ClientActivityItem_{0}_HasMedicalCabinet";
        public string ClientActivityItemHasClientKeysafe => "com.renrito.Id.ClientActivityItem_{0}_HasClientKeysafe";
        public string ClientActivityItemHasClientLock => "com.renrito.Id.ClientActivityItem_{0}_HasClientLock";
        public string ClientActivityItemHasLocation => "com.renrito.Id.ClientActivityItem_{0}_HasLocation";
        public string ClientActivityItemBatteryWarning => "com.renrito.Id.ClientActivityItem_{0}_BatteryWarning";
        public string ClientActivityItemHasSpecifiedTimes => "com.renrito.Id.ClientActivityItem_{0}_HasSpecifiedTimes";
        public string ClientActivityItemHasNotes => "com.renrito.Id.ClientActivityItem_{0}_HasNotes";
        public string ClientActivityItemHasDoubleManning => "com.renrito.Id.ClientActivityItem_{0}_HasDoubleManning";
    }
}
