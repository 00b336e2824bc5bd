using SharedCore.Server.Json.Objects;
using DalviDex.AssistedLiving.PersonalAssistance.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server.Objects
{
    /// <summary>
    /// One item of a timesheet; maps to and from AssistanceTime, which has no fields yet.
    /// </summary>
    public class JSONAssistanceTime : JsonBaseObject
    {
        public override bool MapFromModel(object modelObject)
        {
            return base.MapFromModel(modelObject) && modelObject is AssistanceTime;
        }

        public override bool MapToModel(object modelObject)
        {
            return base.MapToModel(modelObject) && modelObject is AssistanceTime;
        }
    }
}
