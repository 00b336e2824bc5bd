/*
 * Typed collection of AssistanceTime items, as held by Timesheet.AssistanceTimes.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    public class AssistanceTimeCollection : BaseObjectCollection<AssistanceTime>
    {
    }
}
