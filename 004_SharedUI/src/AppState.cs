namespace SharedUI
{
    public enum AppState
    {
        Init,
        Unregistered,
        LoggedOut,
        LoggedIn
    }
}
