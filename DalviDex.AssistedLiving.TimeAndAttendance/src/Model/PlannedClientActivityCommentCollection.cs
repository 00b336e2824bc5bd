using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Comments of planned client activities.
    /// </summary>
    public class PlannedClientActivityCommentCollection : IdentifiableObjectCollection<PlannedClientActivityComment>
    {
    }
}
