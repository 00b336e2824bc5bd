/*
 * Identifiable collection of Timesheet objects. The second constructor fills it from any sequence
 * of timesheets with one AddRange call.
 */
using System.Collections.Generic;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    public class TimesheetCollection : IdentifiableObjectCollection<Timesheet>
    {
        public TimesheetCollection()
        {
        }

        public TimesheetCollection(IEnumerable<Timesheet> timesheets)
        {
            AddRange(timesheets);
        }
    }
}
