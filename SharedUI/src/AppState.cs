/*
 * Lists the possible application states; Init is zero, so it is the default value.
 */
namespace SharedUI
{
    public enum AppState
    {
        Init,
        Unregistered,
        LoggedOut,
        LoggedIn,
        Active,
        Background,
        Terminating,
        HomeScreenShowing,
        RegistrationStarted,
        Absent,
        Ready
    }
}
