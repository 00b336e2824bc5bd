// Stands in for the care backend's lock API (paths of DalviDex.AssistedLiving.DigitalKey Server/DigitalKeyApi.cs, under
// {WebServiceURL}/AssistedLiving/V1): the lock data the app caches and the lock reports it sends.
// Answers come from the seed sections Locations, Locks, KeySafes, MedicineCabinets, BluetoothTags,
// LockKeys, Blacklists, KeyFiles, LockAccessSchedules and LockParameters.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;
using static Stubs.Server.Routes.AssistedLivingRoutes;

namespace Stubs.Server.Routes
{
    /// <summary>
    /// The cached lock data is handed to, and reports are taken from, a registered phone (its
    /// App-Token, as for the clients: an integration login has no session;
    /// AssistedLivingRoutes.WithDevice, on its versioned group). Lists are filtered by the organizationId values of
    /// the query through each seed item's OrganizationId; locks with "Disconnected": true are only
    /// handed out when the app asks for disconnected locks. A report is stored as a ReceivedReport
    /// whose Type is the last path segment (e.g. "ReportUnlocked") and whose Body is the JSON the
    /// app sent with "LockId" (and "BlacklistId") from the path added.
    /// </summary>
    public static class LockRoutes
    {
        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            RouteGroupBuilder v1 = AssistedLivingRoutes.VersionedGroup(app, data);

            // Cached lock data
            v1.MapGet("/Locations", Handler(http => WithDevice(http, data, null, device => List(data, "Locations", http))));
            v1.MapGet("/KeySafes", Handler(http => WithDevice(http, data, null, device => List(data, "KeySafes", http))));
            v1.MapGet("/MedicineCabinets", Handler(http => WithDevice(http, data, null, device => List(data, "MedicineCabinets", http))));
            v1.MapGet("/BluetoothTags", Handler(http => WithDevice(http, data, null, device => List(data, "BluetoothTags", http))));
            v1.MapGet("/Blacklists", Handler(http => WithDevice(http, data, null, device => List(data, "Blacklists", http))));
            v1.MapGet("/Locks", Handler(http => WithDevice(http, data, null, device => Locks(data, http))));
            v1.MapGet("/Locks/{lockId}", (HttpContext http, string lockId) => WithDevice(http, data, null, device =>
                Find(data, "Locks", lockId) is JsonObject found ? Http.Json(found) : Results.NotFound()));
            v1.MapGet("/Locks/BatteryStatus", Handler(http => WithDevice(http, data, null, device => LocksWithBatteryStatus(data, http))));
            v1.MapGet("/Locks/{lockId}/BatteryStatus", (HttpContext http, string lockId) => WithDevice(http, data, null, device => BatteryStatus(data, lockId)));
            v1.MapGet("/Locks/Parameters", Handler(http => WithDevice(http, data, null, device => Http.Json(data.Seed["LockParameters"]?.DeepClone() ?? new JsonObject()))));
            v1.MapGet("/Locks/AccessSchedules", Handler(http => WithDevice(http, data, null, device =>
                Http.Json(new JsonObject { ["Schedules"] = Items(data, "LockAccessSchedules", http) }))));
            v1.MapGet("/LockKeys", Handler(http => WithDevice(http, data, null, device => LockKeys(data, http, DateTime.MinValue))));
            v1.MapGet("/LockKeys/New", Handler(http => WithDevice(http, data, null, device =>
                LockKeys(data, http, DateTime.Parse(http.Request.Query["upToDate"].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal)))));
            v1.MapGet("/Locks/KeyFiles", Handler(http => WithDevice(http, data, null, device => KeyFiles(data, http))));
            v1.MapGet("/Locks/{lockId}/KeyFile", (HttpContext http, string lockId) => WithDevice(http, data, null, device =>
                Http.Json(new JsonObject { ["KeyFile"] = Find(data, "KeyFiles", lockId)?["KeyFile"]?.DeepClone() })));

            // Lock reports
            v1.MapMethods("/Locks/{lockId}/{report}", new[] { "POST", "PUT" }, (HttpContext http, string lockId, string report) =>
                WithDevice(http, data, null, device => StoreReport(http, data, device, lockId, null, report)));
            v1.MapMethods("/Locks/{lockId}/KeyFile/{report}", new[] { "PUT" }, (HttpContext http, string lockId, string report) =>
                WithDevice(http, data, null, device => StoreReport(http, data, device, lockId, null, "KeyFile" + report)));
            v1.MapMethods("/Locks/{lockId}/Blacklist/{blacklistId}/{report}", new[] { "PUT" }, (HttpContext http, string lockId, string blacklistId, string report) =>
                WithDevice(http, data, null, device => StoreReport(http, data, device, lockId, blacklistId, "Blacklist" + report)));
        }

        /// <summary>The seed items of a section that belong to the organizations of the query.</summary>
        private static JsonArray Items(CareData data, string section, HttpContext http)
        {
            var organizations = http.Request.Query["organizationId"].ToHashSet();
            var items = (data.Seed[section] as JsonArray ?? new JsonArray())
                .Where(i => organizations.Contains(Http.Text(i, "OrganizationId")) && i["Disconnected"]?.GetValue<bool>() != true)
                .Select(i => i.DeepClone());
            return new JsonArray(items.ToArray());
        }

        private static IResult List(CareData data, string section, HttpContext http)
        {
            return Http.Json(new JsonObject { [section] = Items(data, section, http) });
        }

        private static JsonNode Find(CareData data, string section, string id)
        {
            return (data.Seed[section] as JsonArray ?? new JsonArray()).FirstOrDefault(i => Http.Text(i, "Id") == id);
        }

        private static IResult Locks(CareData data, HttpContext http)
        {
            if (http.Request.Query["disconnected"].ToString() == "true")
            {
                var disconnected = (data.Seed["Locks"] as JsonArray ?? new JsonArray())
                    .Where(l => l["Disconnected"]?.GetValue<bool>() == true)
                    .Select(l => l.DeepClone());
                return Http.Json(new JsonObject { ["Locks"] = new JsonArray(disconnected.ToArray()) });
            }
            return List(data, "Locks", http);
        }

        /// <summary>The locks whose battery status is the one asked for or worse.</summary>
        private static IResult LocksWithBatteryStatus(CareData data, HttpContext http)
        {
            int status = int.Parse(http.Request.Query["batteryStatus"].ToString(), CultureInfo.InvariantCulture);
            var locks = Items(data, "Locks", http)
                .Where(l => l["BatteryStatus"].GetValue<int>() >= status)
                .Select(l => new JsonObject
                {
                    ["Id"] = Http.Text(l, "Id"),
                    ["BatteryStatus"] = l["BatteryStatus"].GetValue<int>(),
                    ["BatteryCriticalSince"] = l["BatteryCriticalSinceUtc"]?.DeepClone(),
                });
            return Http.Json(new JsonObject { ["Locks"] = new JsonArray(locks.ToArray()) });
        }

        private static IResult BatteryStatus(CareData data, string lockId)
        {
            JsonNode found = Find(data, "Locks", lockId);
            if (found == null)
            {
                return Results.NotFound();
            }
            return Http.Json(new JsonObject
            {
                ["BatteryStatus"] = found["BatteryStatus"].GetValue<int>(),
                ["BatteryCriticalSince"] = found["BatteryCriticalSinceUtc"]?.DeepClone(),
            });
        }

        /// <summary>
        /// The keys of the locks handed out for the query (all disconnected locks when asked for
        /// "disconnectedLocks=true"), created after the given time.
        /// </summary>
        private static IResult LockKeys(CareData data, HttpContext http, DateTime createdAfterUtc)
        {
            bool disconnected = http.Request.Query["disconnectedLocks"].ToString() == "true";
            var lockIds = (data.Seed["Locks"] as JsonArray ?? new JsonArray())
                .Where(l => disconnected
                    ? l["Disconnected"]?.GetValue<bool>() == true
                    : l["Disconnected"]?.GetValue<bool>() != true && http.Request.Query["organizationId"].Contains(Http.Text(l, "OrganizationId")))
                .Select(l => Http.Text(l, "Id"))
                .ToHashSet();
            var keys = (data.Seed["LockKeys"] as JsonArray ?? new JsonArray())
                .Where(k => lockIds.Contains(Http.Text(k, "LockId"))
                    && DateTime.Parse(Http.Text(k, "AccessesCreatedAt"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) > createdAfterUtc)
                .Select(k => k.DeepClone());
            return Http.Json(new JsonObject { ["LockKeys"] = new JsonArray(keys.ToArray()) });
        }

        /// <summary>Key file and offline passthru of the locks of the query, or of the disconnected locks.</summary>
        private static IResult KeyFiles(CareData data, HttpContext http)
        {
            bool disconnected = http.Request.Query["disconnected"].ToString() == "true";
            var lockIds = (data.Seed["Locks"] as JsonArray ?? new JsonArray())
                .Where(l => disconnected
                    ? l["Disconnected"]?.GetValue<bool>() == true
                    : http.Request.Query["organizationId"].Contains(Http.Text(l, "OrganizationId")))
                .Select(l => Http.Text(l, "Id"))
                .ToHashSet();
            var pairs = (data.Seed["KeyFiles"] as JsonArray ?? new JsonArray())
                .Where(p => lockIds.Contains(Http.Text(p, "Id")))
                .Select(p => p.DeepClone());
            return Http.Json(new JsonObject { ["Locks"] = new JsonArray(pairs.ToArray()) });
        }

        private static IResult StoreReport(HttpContext http, CareData data, Device device, string lockId, string blacklistId, string report)
        {
            if (Find(data, "Locks", lockId) == null)
            {
                return Results.NotFound();
            }
            if (!(Body(http) is JsonObject body))
            {
                return Http.ValidationFailure("The report is empty");
            }
            body["LockId"] = lockId;
            if (blacklistId != null)
            {
                body["BlacklistId"] = blacklistId;
            }
            data.Reports.Add(new ReceivedReport { Type = report.Trim(), DeviceId = device.DeviceId, ReceivedAtUtc = DateTime.UtcNow, Body = body });
            return Results.Ok();
        }
    }
}
