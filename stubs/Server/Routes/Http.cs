// Stands in for the servers' HTTP conventions: JSON bodies with the app's own property names and
// validation failures as {"ValidationFailures":[{"Message": ...}]} with HTTP 400.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    public static class Http
    {
        public static IResult Json(object value)
        {
            return Results.Json(value, CareData.JsonOptions);
        }

        public static IResult ValidationFailure(string message)
        {
            return Results.Json(new JsonObject
            {
                ["ValidationFailures"] = new JsonArray(new JsonObject { ["Message"] = message })
            }, CareData.JsonOptions, statusCode: StatusCodes.Status400BadRequest);
        }

        /// <summary>The request body as JSON; null when it is empty or not JSON.</summary>
        public static async Task<JsonNode> ReadJson(HttpRequest request)
        {
            request.EnableBuffering();
            request.Body.Position = 0;
            string text = await new StreamReader(request.Body).ReadToEndAsync();
            request.Body.Position = 0;

            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            try
            {
                return JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Text(JsonNode body, string property)
        {
            return body?[property]?.ToString() ?? string.Empty;
        }
    }
}
