/*
 * Abstract base for end-activity requests that adds to the inherited precondition checks an
 * optional device-time validation, switched on by a core setting.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Time;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    public abstract class AbstractEndActivityRequest : AbstractWorkshiftStartedRequest<EndActivityResponse, ITimeAndAttendanceSupportedCore>
    {
        protected override async Task VerifyPreconditions()
        {
            // Inherited checks run first, so an exception thrown there stops the time validation
            // from running.
            await base.VerifyPreconditions();
            if (Core.Settings.GetCoreSetting<Boolean>(AssistedLivingSettingTypes.RequireAutomaticTimeAndTimeZone))
            {
                await TimeManager.ValidateDeviceTime<ServerConnection>(this.Core.ConnectionStatus);
            }
        }
    }
}
