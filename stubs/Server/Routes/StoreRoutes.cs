// Stands in for the app store's public details page that SharedCore GooglePlayStoreInformation reads
// (the app finds it by the setting DALVIDEX_STORE_SERVER, this host's address):
// GET /store/apps/details?id=<package> answers, for the package of the seed section Store
// ({PackageName, Description, Version, ReleaseNotes}), a page with the version block and the
// description block twice, the second holding the release notes. Another package is not found.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    public static class StoreRoutes
    {
        public const string DetailsPath = "/store/apps/details";

        private const string DescriptionBlock = "<div jsname=\"bN97Pc\" class=\"DWPxHb\" itemprop=\"description\"><span jsslot>{0}</span><div jsname=\"WgKync\" class=\"uwAgLc f3Fr9d\"></div>";

        private const string VersionBlock = "<div class=\"IQ1z0d\"><span class=\"htlgb\">{0}</span></div>";

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            app.MapGet(DetailsPath, (string id) => Details(data, id));
        }

        private static IResult Details(CareData data, string id)
        {
            JsonNode store;
            lock (data.Lock)
            {
                store = data.Seed["Store"]?.DeepClone();
            }
            if (store == null || Http.Text(store, "PackageName") != id)
            {
                return Results.NotFound();
            }

            // A block a line: the app reads each block within one line.
            string page = string.Join("\n",
                "<html><body>",
                string.Format(DescriptionBlock, Http.Text(store, "Description")),
                string.Format(DescriptionBlock, Http.Text(store, "ReleaseNotes")),
                string.Format(VersionBlock, Http.Text(store, "Version")),
                "</body></html>");
            return Results.Content(page, "text/html");
        }
    }
}
