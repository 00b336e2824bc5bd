// Stands in for the licence server: SharedCore's LicenseServerConnector posts, through the
// LicenseApi registered with the address {this host}/License, to {that}/SystemConfiguration.
// It refuses every licence key.
using System;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    public static class LicenseServerRoutes
    {
        /// <summary>The licence server's address on this host, for LicenseApi.</summary>
        public const string BasePath = "/License";

        public const string SystemConfigurationPath = BasePath + "/SystemConfiguration";

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            // The request is kept, then refused: no licence key gives a system configuration here.
            app.MapPost(SystemConfigurationPath, async (HttpContext http) =>
            {
                JsonNode body = await Http.ReadJson(http.Request);
                lock (data.Lock)
                {
                    data.LicenseRequests.Add(body);
                }
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            });
        }
    }
}
