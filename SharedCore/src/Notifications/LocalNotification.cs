namespace SharedCore.Notifications
{
    /// <summary>
    /// A notification shown on the phone itself; Id lets it be removed again.
    /// </summary>
    public class LocalNotification
    {
        public int Id { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public NotificationContentType ContentType { get; set; } = NotificationContentType.Unknown;
        public string Data { get; set; }
    }
}
