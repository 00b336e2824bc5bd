using SharedCore.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    /// <summary>
    /// One item of a timesheet. It carries no fields yet: no code of the app reads or sets any.
    /// </summary>
    public class AssistanceTime : BaseObject
    {
    }
}
