namespace SharedCore.Server
{
    public static class ServerHelper
    {
        /// <summary>
        /// Joins the server address and a path with exactly one '/' between them:
        /// ("https://host/", "/api/report") gives "https://host/api/report".
        /// </summary>
        public static string GetFullServerURL(string serverUrl, string path)
        {
            return (serverUrl ?? string.Empty).TrimEnd('/') + "/" + (path ?? string.Empty).TrimStart('/');
        }
    }
}
