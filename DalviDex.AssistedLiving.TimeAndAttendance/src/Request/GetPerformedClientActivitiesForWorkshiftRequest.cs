/*
 * Returns the performed client activities recorded for one workshift, taken straight from the
 * local model with no server fallback or error handling.
 */
using DalviDex.AssistedLiving.TimeAndAttendance.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using System;
using System.Threading.Tasks;
using SharedCore.Request;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    public class GetPerformedClientActivitiesForWorkshiftRequest : AbstractActivityRequest
    {
        public string WorkshiftId { get; set; } = string.Empty;
        protected override async Task<GetActivityResponse> ProcessRequest()
        {
            // If WorkshiftId was never set, the lookup receives an empty string.
            PerformedClientActivityCollection activities = await this.Core.TimeAndAttendance.Model.GetPerformedClientActivitiesByWorkshiftId(this.WorkshiftId);


            return new GetActivityResponse()
            {
                Activities = activities,
            };
        }
    }
}
