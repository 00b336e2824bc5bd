// Stands in for the Lighthouse log server: the app posts one JSON log line per request to the
// URL it got as UrlToLogServer in the app settings.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    public static class LogServerRoutes
    {
        public const string LogPath = "/Lighthouse/Logs";

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            app.MapPost(LogPath, async (HttpContext http) =>
            {
                JsonNode line = await Http.ReadJson(http.Request);
                if (line == null)
                {
                    return Results.BadRequest();
                }
                lock (data.Lock)
                {
                    data.LogLines.Add(line);
                }
                return Results.Ok();
            });
        }
    }
}
