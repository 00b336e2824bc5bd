/*
 * Numeric codes for the app's core errors. SoftwareOutOfDate and RequestWasCancelled are aliases
 * with equal values, so ToString on those values may give either name.
 */
namespace TellaRen.Exceptions
{
    public enum TellaRenErrorCode
    {
        ForcedSoftwareUpgrade = 6,
        ServerTimeDiffToLarge = 22,
        LoginFailed = 35,

        GeoCodingLocationFailed = 246,
        LocationNotFound = 247,
        LinkIsBroken = 248,
        Cancelled = 249,
        UnsupportedOSVersion = 250,
        FunctionNotSupported = 254,
        Unknown = 255,

        // Other names the UI uses for the same cases.
        SoftwareOutOfDate = ForcedSoftwareUpgrade,
        RequestWasCancelled = Cancelled,
    }
}
