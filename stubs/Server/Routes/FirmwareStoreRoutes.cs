// Stands in for the LightHouse Drive firmware store (DalviDex.AssistedLiving.DigitalKey Lighthouse/LightHouseDriveApi.cs): the
// lock firmware files the app lists by category and label and downloads, at
// {host}/LighthouseDrive/Files. The catalogue is the seed section Firmwares
// ([{Id, Name, Description, CategoryId, Labels, File}]); File names an Intel HEX file of the
// Firmwares folder beside the program, made-up images whose data record at address 0x0060 holds
// their version (major, minor, revision LE16), which a simulated lock runs once flashed.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    /// <summary>
    /// Every call needs an "apikey" header. The list answers the files of the asked categoryId
    /// that carry every asked LabelName (all files of the category when none is asked); a file is
    /// answered with its content in base64.
    /// </summary>
    public static class FirmwareStoreRoutes
    {
        public const string BasePath = "/LighthouseDrive/Files";

        private const string HEADER_API_KEY = "apikey";

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            RouteGroupBuilder files = app.MapGroup(BasePath);
            files.AddEndpointFilter(async (context, next) =>
                string.IsNullOrEmpty(context.HttpContext.Request.Headers[HEADER_API_KEY].ToString())
                    ? Results.Unauthorized()
                    : await next(context));

            files.MapGet("", (HttpContext http) => List(data, http));
            files.MapGet("/{fileId}", (string fileId) => Download(data, fileId));
        }

        private static JsonArray Catalogue(CareData data)
        {
            return data.Seed["Firmwares"] as JsonArray ?? new JsonArray();
        }

        private static IResult List(CareData data, HttpContext http)
        {
            string category = http.Request.Query["categoryId"].ToString();
            var labels = http.Request.Query["LabelName"].Where(l => !string.IsNullOrEmpty(l)).ToList();
            lock (data.Lock)
            {
                var found = Catalogue(data)
                    .Where(f => string.Equals(Http.Text(f, "CategoryId"), category, StringComparison.OrdinalIgnoreCase)
                        && labels.All(l => (f["Labels"] as JsonArray ?? new JsonArray()).Any(fl => string.Equals(fl.ToString(), l, StringComparison.OrdinalIgnoreCase))))
                    .Select(f => new JsonObject { ["Id"] = Http.Text(f, "Id"), ["Name"] = Http.Text(f, "Name"), ["Description"] = Http.Text(f, "Description") });
                return Http.Json(new JsonObject { ["Files"] = new JsonArray(found.ToArray()) });
            }
        }

        private static IResult Download(CareData data, string fileId)
        {
            JsonNode file;
            lock (data.Lock)
            {
                file = Catalogue(data).FirstOrDefault(f => Http.Text(f, "Id") == fileId)?.DeepClone();
            }
            string path = Path.Combine(AppContext.BaseDirectory, "Firmwares", Path.GetFileName(Http.Text(file, "File")));
            if (file == null || !File.Exists(path))
            {
                return Results.NotFound();
            }

            byte[] content = File.ReadAllBytes(path);
            return Http.Json(new JsonObject
            {
                ["File"] = new JsonObject
                {
                    ["Content"] = Convert.ToBase64String(content),
                    ["ContentType"] = "application/octet-stream",
                    ["ContentLength"] = content.Length.ToString(),
                },
            });
        }
    }
}
