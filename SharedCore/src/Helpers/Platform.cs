namespace SharedCore.Helpers
{
    /// <summary>
    /// Google is 0 and therefore the default value.
    /// </summary>
    public enum Platform
    {
        Google,
        Apple,
        WindowsPhone,

        // Other names the parts use.
        Android = Google,
        UWP = WindowsPhone
    }
}
