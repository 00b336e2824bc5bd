/*
 * Kinds of system message: battery warning, app version and planned work shift change.
 */
namespace SharedCore.Response
{
    public enum SystemMessageType
    {
        BatteryWarning,
        AppVersion,
        PlannedWorkshiftChanged
    }
}
