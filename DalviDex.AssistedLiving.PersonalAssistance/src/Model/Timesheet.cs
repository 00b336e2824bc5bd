using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    /// <summary>
    /// One resource's timesheet for one client and month. Status is not sent by the server; it
    /// follows from the list the timesheet came in.
    /// </summary>
    public class Timesheet : IdentifiableObject
    {
        public String ClientId { get; set; } = string.Empty;

        public Int32 Year { get; set; }

        public Int32 Month { get; set; }

        public TimesheetStatus Status { get; set; }

        public Boolean UnapprovedClientActivities { get; set; }

        public AssistanceTimeCollection AssistanceTimes { get; set; } = new AssistanceTimeCollection();
    }
}
