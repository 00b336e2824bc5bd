namespace SharedCore.Notifications.Message
{
    /// <summary>
    /// A push message as the push service delivers it: ContentType names a NotificationContentType
    /// and JsonContent is the module's own JSON for that type.
    /// </summary>
    public class JsonPushMessage
    {
        public string Id { get; set; } = string.Empty;

        public string ContentType { get; set; } = string.Empty;

        public string JsonContent { get; set; } = string.Empty;
    }
}
