using System;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Workspace
{
    /// <summary>
    /// Carries the title and message of the notification about a pending planned workshift change.
    /// </summary>
    public class PlannedWorkshiftChangedEventArgs : EventArgs
    {
        public string Title { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;
    }
}
