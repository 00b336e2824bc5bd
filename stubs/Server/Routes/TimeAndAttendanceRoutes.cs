// Stands in for the care backend's time and attendance API (paths of DalviDex.AssistedLiving.TimeAndAttendance
// Server/TimeAndAttendanceApi.cs, under {WebServiceURL}/AssistedLiving/V1, and the report upload
// at {WebServiceURL}/api/report): the lookups and planned workshifts the app caches, the
// workshifts and activities it reports, and its NFC and Bluetooth tag reports. Lookups come from
// the seed sections Services, ServiceCategories, Tasks, TaskCategories, SpecifiedTimeCategories,
// NoteTypes, NFCTags, PlannedWorkshifts and ClientOrderedServices; the seed section WorkShifts
// holds workshifts the backend already has when it starts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    /// <summary>
    /// Every call of the versioned API needs the customer's Api-Key (and a valid signature when
    /// signed), the App-Token of a registered phone and the Session-Token of a user logged in on it. A workshift, client activity or
    /// resource activity is started once (a second start is a 409 Conflict), ended once (409 when
    /// already ended), edited only when ended (409 otherwise); an unknown workshift or activity is
    /// a 404, and missing or inconsistent times are a 400 with validation failures. Tag reports are
    /// stored as ReceivedReports whose Type is the tag kind and the last path segment (e.g.
    /// "NFCTagReportArrived") and whose Body is the JSON sent with the tag id added.
    /// </summary>
    public static class TimeAndAttendanceRoutes
    {
        private static readonly ConditionalWeakTable<CareData, JsonObject> workshifts = new ConditionalWeakTable<CareData, JsonObject>();

        /// <summary>
        /// The workshifts the backend knows, by id: the seed's WorkShifts and what the app started.
        /// Each has ClientActivities and ResourceActivities objects by id. Read it under data.Lock.
        /// </summary>
        public static JsonObject Workshifts(CareData data)
        {
            return workshifts.GetValue(data, d =>
            {
                var known = new JsonObject();
                foreach (JsonNode workshift in d.Seed["WorkShifts"] as JsonArray ?? new JsonArray())
                {
                    var copy = workshift.DeepClone().AsObject();
                    copy["ClientActivities"] ??= new JsonObject();
                    copy["ResourceActivities"] ??= new JsonObject();
                    known[Http.Text(workshift, "Id")] = copy;
                }
                return known;
            });
        }

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            RouteGroupBuilder v1 = AssistedLivingRoutes.VersionedGroup(app, data);

            // Lookups and planned workshifts
            v1.MapGet("/NFCTags", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Http.Json(new JsonObject { ["NFCTags"] = ForOrganizations(data, "NFCTags", http) }))));
            v1.MapGet("/Services", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Section(data, "Services"))));
            v1.MapGet("/ServiceCategories", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Section(data, "ServiceCategories"))));
            v1.MapGet("/Tasks", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Section(data, "Tasks"))));
            v1.MapGet("/TaskCategories", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Section(data, "TaskCategories"))));
            v1.MapGet("/SpecifiedTimeCategories", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Section(data, "SpecifiedTimeCategories"))));
            v1.MapGet("/NoteTypes", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Section(data, "NoteTypes"))));
            v1.MapGet("/PlannedWorkshifts", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => PlannedWorkshifts(data, http))));
            v1.MapGet("/PlannedWorkShifts/{id}", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                Find(data, "PlannedWorkshifts", id) is JsonNode found ? Http.Json(new JsonObject { ["PlannedWorkShift"] = found.DeepClone() }) : Results.NotFound()));
            v1.MapGet("/Clients/{clientId}/PlannedActivities", (HttpContext http, string clientId) => AssistedLivingRoutes.WithSession(http, data, session => PlannedActivitiesOfClient(data, http, clientId)));
            v1.MapGet("/Clients/{clientId}/Associations/Services", (HttpContext http, string clientId) => AssistedLivingRoutes.WithSession(http, data, session => OrderedServices(data, clientId)));

            // Workshifts
            v1.MapPut("/WorkShifts/{id}/Start", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session => StartWorkshift(data, Body(http), session, id)));
            v1.MapPut("/WorkShifts/{id}/End", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session => EndWorkshift(data, Body(http), id)));
            v1.MapPut("/WorkShifts/{id}/Sign", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session => SignWorkshift(data, Body(http), id)));
            v1.MapDelete("/WorkShifts/{id}", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                Workshifts(data).Remove(Normalize(id)) ? Results.Ok() : Results.NotFound()));

            // Client and resource activities
            foreach (string kind in new[] { "ClientActivities", "ResourceActivities" })
            {
                v1.MapPut($"/WorkShifts/{{workshiftId}}/{kind}/{{id}}/Start", (HttpContext http, string workshiftId, string id) =>
                    AssistedLivingRoutes.WithSession(http, data, session => StartActivity(data, Body(http), kind, workshiftId, id)));
                v1.MapPut($"/WorkShifts/{{workshiftId}}/{kind}/{{id}}/End", (HttpContext http, string workshiftId, string id) =>
                    AssistedLivingRoutes.WithSession(http, data, session => ChangeActivity(data, Body(http), kind, workshiftId, id, mustBeEnded: false)));
                v1.MapPut($"/WorkShifts/{{workshiftId}}/{kind}/{{id}}/Edit", (HttpContext http, string workshiftId, string id) =>
                    AssistedLivingRoutes.WithSession(http, data, session => ChangeActivity(data, Body(http), kind, workshiftId, id, mustBeEnded: true)));
                v1.MapDelete($"/WorkShifts/{{workshiftId}}/{kind}/{{id}}", (HttpContext http, string workshiftId, string id) =>
                    AssistedLivingRoutes.WithSession(http, data, session => Activities(data, workshiftId, kind) is JsonObject activities && activities.Remove(Normalize(id)) ? Results.Ok() : Results.NotFound()));
            }

            // Tag reports
            v1.MapPost("/NFCTags/{id}/{report}", (HttpContext http, string id, string report) => AssistedLivingRoutes.WithSession(http, data, session => StoreTagReport(data, Body(http), session, "NFCTags", "NFCTag", id, report)));
            v1.MapPut("/BluetoothTags/{id}/{report}", (HttpContext http, string id, string report) => AssistedLivingRoutes.WithSession(http, data, session => StoreTagReport(data, Body(http), session, "BluetoothTags", "BluetoothTag", id, report)));

            // Report files, outside the versioned API
            app.MapPost("/api/report", AssistedLivingRoutes.Handler(http => UploadReport(http, data)));
        }

        private static JsonObject Body(HttpContext http)
        {
            return AssistedLivingRoutes.Body(http) as JsonObject;
        }

        /// <summary>Ids go through Guid parsing in the app, so "N" and "D" forms name the same item.</summary>
        private static string Normalize(string id)
        {
            return Guid.TryParse(id, out Guid guid) ? guid.ToString("N") : id;
        }

        private static JsonArray Seed(CareData data, string section)
        {
            return data.Seed[section] as JsonArray ?? new JsonArray();
        }

        private static IResult Section(CareData data, string section)
        {
            return Http.Json(new JsonObject { [section] = Seed(data, section).DeepClone() });
        }

        /// <summary>The seed items of a section that belong to the organizations of the query.</summary>
        private static JsonArray ForOrganizations(CareData data, string section, HttpContext http)
        {
            var organizations = http.Request.Query["organizationId"].ToHashSet();
            return new JsonArray(Seed(data, section).Where(i => organizations.Contains(Http.Text(i, "OrganizationId"))).Select(i => i.DeepClone()).ToArray());
        }

        private static JsonNode Find(CareData data, string section, string id)
        {
            return Seed(data, section).FirstOrDefault(i => Http.Text(i, "Id") == id);
        }

        private static IResult PlannedWorkshifts(CareData data, HttpContext http)
        {
            string resourceId = http.Request.Query["resourceId"].ToString();
            var planned = ForOrganizations(data, "PlannedWorkshifts", http).Where(w => Http.Text(w, "ResourceId") == resourceId).Select(w => w.DeepClone());
            return Http.Json(new JsonObject { ["PlannedWorkShifts"] = new JsonArray(planned.ToArray()) });
        }

        private static IResult PlannedActivitiesOfClient(CareData data, HttpContext http, string clientId)
        {
            var activities = ForOrganizations(data, "PlannedWorkshifts", http)
                .SelectMany(w => (w["PlannedClientActivities"] as JsonArray ?? new JsonArray()).Select(a =>
                {
                    var copy = a.DeepClone().AsObject();
                    copy["WorkshiftId"] = Http.Text(w, "Id");
                    return copy;
                }))
                .Where(a => Http.Text(a, "ClientId") == clientId);
            return Http.Json(new JsonObject { ["PlannedClientActivities"] = new JsonArray(activities.ToArray()) });
        }

        private static IResult OrderedServices(CareData data, string clientId)
        {
            if (data.FindClient(clientId) == null)
            {
                return Results.NotFound();
            }
            var serviceIds = Seed(data, "ClientOrderedServices").Where(o => Http.Text(o, "ClientId") == clientId)
                .SelectMany(o => o["ServiceIds"] as JsonArray ?? new JsonArray()).Select(s => s.ToString());
            return Http.Json(new JsonObject { ["Services"] = new JsonArray(serviceIds.Select(s => (JsonNode)new JsonObject { ["Id"] = s }).ToArray()) });
        }

        /// <summary>
        /// A time the app sends as "not set" is DateTime.MinValue, which is refused like a missing
        /// one.
        /// </summary>
        private static bool TryTime(JsonObject body, string property, out DateTime time)
        {
            bool parsed = DateTime.TryParse(Http.Text(body, property), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
            return parsed && time.Year > 1;
        }

        private static IResult StartWorkshift(CareData data, JsonObject body, Session session, string id)
        {
            JsonObject known = Workshifts(data);
            if (known.ContainsKey(Normalize(id)))
            {
                return Results.Conflict();
            }
            if (!TryTime(body, "StartTime", out _))
            {
                return Http.ValidationFailure("The workshift has no start time");
            }
            if (Http.Text(body, "ResourceId") != session.ResourceId)
            {
                return Http.ValidationFailure("The workshift belongs to another resource");
            }
            var workshift = body.DeepClone().AsObject();
            workshift["Id"] = Normalize(id);
            workshift["ClientActivities"] = new JsonObject();
            workshift["ResourceActivities"] = new JsonObject();
            known[Normalize(id)] = workshift;
            return Results.Ok();
        }

        private static IResult EndWorkshift(CareData data, JsonObject body, string id)
        {
            if (!(Workshifts(data)[Normalize(id)] is JsonObject workshift))
            {
                return Results.NotFound();
            }
            if (workshift["EndTime"] != null)
            {
                return Results.Conflict();
            }
            if (!TryTime(body, "EndTime", out DateTime end))
            {
                return Http.ValidationFailure("The workshift has no end time");
            }
            if (TryTime(workshift, "StartTime", out DateTime start) && end < start)
            {
                return Http.ValidationFailure("The workshift ends before it starts");
            }
            workshift["EndTime"] = Http.Text(body, "EndTime");
            return Results.Ok();
        }

        private static IResult SignWorkshift(CareData data, JsonObject body, string id)
        {
            if (!(Workshifts(data)[Normalize(id)] is JsonObject workshift))
            {
                return Results.NotFound();
            }
            if (workshift["EndTime"] == null || workshift["SignedAt"] != null)
            {
                return Results.Conflict();
            }
            if (Http.Text(body, "SignedById") != Http.Text(workshift, "ResourceId"))
            {
                return Http.ValidationFailure("Only the workshift's resource can sign it");
            }
            workshift["SignedById"] = Http.Text(body, "SignedById");
            workshift["SignedAt"] = Http.Text(body, "SignedAt");
            return Results.Ok();
        }

        private static JsonObject Activities(CareData data, string workshiftId, string kind)
        {
            return Workshifts(data)[Normalize(workshiftId)]?[kind] as JsonObject;
        }

        private static IResult StartActivity(CareData data, JsonObject body, string kind, string workshiftId, string id)
        {
            if (!(Workshifts(data)[Normalize(workshiftId)] is JsonObject workshift))
            {
                return Results.NotFound();
            }
            JsonObject activities = workshift[kind].AsObject();
            if (activities.ContainsKey(Normalize(id)))
            {
                return Results.Conflict();
            }
            if (!TryTime(body, "StartTime", out _))
            {
                return Http.ValidationFailure("The activity has no start time");
            }
            if (kind == "ClientActivities" && data.FindClient(Http.Text(body, "ClientId")) == null)
            {
                return Http.ValidationFailure("The client is unknown");
            }
            if (workshift["EndTime"] != null)
            {
                return Http.ValidationFailure("The workshift has ended");
            }
            var activity = body.DeepClone().AsObject();
            activity["Id"] = Normalize(id);
            activities[Normalize(id)] = activity;
            return Results.Ok();
        }

        /// <summary>
        /// An end needs an activity not yet ended, an edit one already ended; both take the
        /// activity's new times and what was recorded on it.
        /// </summary>
        private static IResult ChangeActivity(CareData data, JsonObject body, string kind, string workshiftId, string id, bool mustBeEnded)
        {
            if (!(Activities(data, workshiftId, kind)?[Normalize(id)] is JsonObject activity))
            {
                return Results.NotFound();
            }
            if ((activity["EndTime"] != null) != mustBeEnded)
            {
                return Results.Conflict();
            }
            if (!TryTime(body, "EndTime", out DateTime end))
            {
                return Http.ValidationFailure("The activity has no end time");
            }
            JsonObject times = body.ContainsKey("StartTime") ? body : activity;
            if (TryTime(times, "StartTime", out DateTime start) && end < start)
            {
                return Http.ValidationFailure("The activity ends before it starts");
            }
            foreach (var property in body.ToList())
            {
                activity[property.Key] = property.Value?.DeepClone();
            }
            return Results.Ok();
        }

        private static IResult StoreTagReport(CareData data, JsonObject body, Session session, string section, string kind, string tagId, string report)
        {
            if (Find(data, section, tagId) == null)
            {
                return Results.NotFound();
            }
            if (body == null)
            {
                return Http.ValidationFailure("The report is empty");
            }
            var stored = body.DeepClone().AsObject();
            stored[kind + "Id"] = tagId;
            data.Reports.Add(new ReceivedReport { Type = kind + report.Trim(), DeviceId = session.DeviceId, ReceivedAtUtc = DateTime.UtcNow, Body = stored });
            return Results.Ok();
        }

        /// <summary>
        /// A CSV file named by the X-Filename header, stored as a ReceivedReport "ReportFile" with
        /// the file name and its text.
        /// </summary>
        private static async Task<IResult> UploadReport(HttpContext http, CareData data)
        {
            string fileName = http.Request.Headers["X-Filename"].ToString();
            string content = await new StreamReader(http.Request.Body).ReadToEndAsync();
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(content))
            {
                return Http.ValidationFailure("The report file is missing");
            }
            lock (data.Lock)
            {
                data.Reports.Add(new ReceivedReport
                {
                    Type = "ReportFile",
                    ReceivedAtUtc = DateTime.UtcNow,
                    Body = new JsonObject { ["FileName"] = fileName, ["Content"] = content }
                });
            }
            return Results.Ok();
        }
    }
}
