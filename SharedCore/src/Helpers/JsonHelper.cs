using Newtonsoft.Json;

namespace SharedCore.Helpers
{
    public static class JsonHelper
    {
        /// <summary>
        /// Date texts stay text: the server objects keep their times as ISO strings and parse them
        /// with DateTimeHandler, so Json.NET must not turn them into local DateTime text.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None
        };

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }
    }
}
