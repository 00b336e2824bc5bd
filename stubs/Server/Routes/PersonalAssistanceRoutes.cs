// Stands in for the care backend's personal assistance API (paths of DalviDex.AssistedLiving.PersonalAssistance
// Server/PersonalAssistanceApi.cs, under {WebServiceURL}/AssistedLiving/V1): the timesheets of the
// logged-in resource, their saving, deletion and signing, and for Mobile BankID signing the outside
// identity service, whose person answers an open signing order at {WebServiceURL}/BankID. The
// seed section AssistanceTimesheets holds the timesheets the backend has when it starts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    /// <summary>
    /// Every call of the versioned API needs the customer's Api-Key, the App-Token of a registered
    /// phone and the Session-Token of a user logged in on it; a user sees and changes only their
    /// own timesheets (403 otherwise). A timesheet has a Status: Awaiting and Pending ones (not
    /// started, with an empty Id) become Unsigned when the app creates them, Rejected and Unsigned
    /// ones can be edited (an edited Rejected one becomes Unsigned), only an Unsigned one can be
    /// signed, and a deleted one goes back to Awaiting for its client and month. A resource signs
    /// with the method of its AssistanceSigningMethod (0 Mobile BankID, 1 basic). Broken rules are
    /// a 400 with validation failures; an unknown timesheet is a 404.
    /// </summary>
    public static class PersonalAssistanceRoutes
    {
        private const int SIGNING_METHOD_BANKID = 0;
        private const int SIGNING_METHOD_BASIC = 1;

        private static readonly ConditionalWeakTable<CareData, JsonArray> timesheets = new ConditionalWeakTable<CareData, JsonArray>();
        private static readonly ConditionalWeakTable<CareData, List<SigningOrder>> signingOrders = new ConditionalWeakTable<CareData, List<SigningOrder>>();

        /// <summary>
        /// The timesheets the backend has: the seed's AssistanceTimesheets as the app changed them.
        /// Read it under data.Lock.
        /// </summary>
        public static JsonArray Timesheets(CareData data)
        {
            return timesheets.GetValue(data, d => (d.Seed["AssistanceTimesheets"]?.DeepClone() as JsonArray) ?? new JsonArray());
        }

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            RouteGroupBuilder v1 = AssistedLivingRoutes.VersionedGroup(app, data);

            v1.MapGet("/AssistanceTimesheets/Todo", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session =>
                OwnList(data, http, session, "AwaitingTimesheets", "PendingTimesheets", "RejectedTimesheets", "UnsignedTimesheets"))));
            v1.MapGet("/AssistanceTimesheets/Done", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session =>
                OwnList(data, http, session, "SignedTimesheets", "CosignedTimesheets"))));
            v1.MapGet("/AssistanceTimesheets/Items", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithSession(http, data, session => Items(data, http, session))));
            v1.MapGet("/AssistanceTimesheets/{id}", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                WithTimesheet(data, session, id, timesheet => Http.Json(timesheet.DeepClone()))));
            v1.MapPost("/AssistanceTimesheets/{id}/Create", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session => Create(data, http, session, id)));
            v1.MapPut("/AssistanceTimesheets/{id}/Edit", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                WithTimesheet(data, session, id, timesheet => Edit(http, timesheet))));
            v1.MapDelete("/AssistanceTimesheets/{id}", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                WithTimesheet(data, session, id, timesheet => Delete(data, timesheet))));
            v1.MapPut("/AssistanceTimesheets/{id}/Sign/Basic", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                WithSigner(data, http, session, id, SIGNING_METHOD_BASIC, timesheet => Sign(timesheet, false))));
            v1.MapPut("/AssistanceTimesheets/{id}/Sign/MobiltBankID/BeginSession", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                WithSigner(data, http, session, id, SIGNING_METHOD_BANKID, timesheet => BeginSigning(data, session, timesheet))));
            v1.MapPut("/AssistanceTimesheets/{id}/Sign/MobiltBankID/Status", (HttpContext http, string id) => AssistedLivingRoutes.WithSession(http, data, session =>
                SigningStatus(data, http, session, id)));

            // The identity service's side: the person answers their open signing order in the
            // BankID app ("Sign" or "Cancel").
            app.MapPost("/BankID/{nationalIdNumber}/{answer}", (string nationalIdNumber, string answer) => AnswerSigning(data, nationalIdNumber, answer));
        }

        private static IResult OwnList(CareData data, HttpContext http, Session session, params string[] lists)
        {
            if (http.Request.Query["resourceId"].ToString() != session.ResourceId)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            var answer = new JsonObject();
            foreach (string list in lists)
            {
                string status = list.Substring(0, list.Length - "Timesheets".Length);
                var found = Timesheets(data)
                    .Where(t => Http.Text(t, "ResourceId") == session.ResourceId && Http.Text(t, "Status") == status)
                    .Select(t => (JsonNode)new JsonObject
                    {
                        ["Id"] = Http.Text(t, "Id"),
                        ["ClientId"] = Http.Text(t, "ClientId"),
                        ["Year"] = t["Year"].GetValue<int>(),
                        ["Month"] = t["Month"].GetValue<int>(),
                        ["UnapprovedClientActivities"] = t["UnapprovedClientActivities"]?.GetValue<bool>() ?? false,
                    });
                answer[list] = new JsonArray(found.ToArray());
            }
            return Http.Json(answer);
        }

        private static IResult Items(CareData data, HttpContext http, Session session)
        {
            var query = http.Request.Query;
            if (query["resourceId"].ToString() != session.ResourceId)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            JsonNode timesheet = Timesheets(data).FirstOrDefault(t => Http.Text(t, "ResourceId") == session.ResourceId
                && Http.Text(t, "ClientId") == query["clientId"].ToString()
                && t["Year"].GetValue<int>().ToString() == query["year"].ToString()
                && t["Month"].GetValue<int>().ToString() == query["month"].ToString());
            return Http.Json(new JsonObject { ["AssistanceTimesheetItems"] = timesheet?["AssistanceTimesheetItems"]?.DeepClone() ?? new JsonArray() });
        }

        /// <summary>Runs the handler for the session user's started timesheet with this id.</summary>
        private static IResult WithTimesheet(CareData data, Session session, string id, Func<JsonObject, IResult> handler)
        {
            JsonObject timesheet = Find(data, id);
            if (timesheet == null)
            {
                return Results.NotFound();
            }
            if (Http.Text(timesheet, "ResourceId") != session.ResourceId)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            return handler(timesheet);
        }

        private static JsonObject Find(CareData data, string id)
        {
            return string.IsNullOrEmpty(id) || !Guid.TryParse(id, out Guid wanted)
                ? null
                : Timesheets(data).FirstOrDefault(t => Guid.TryParse(Http.Text(t, "Id"), out Guid known) && known == wanted) as JsonObject;
        }

        private static IResult Create(CareData data, HttpContext http, Session session, string id)
        {
            JsonNode body = AssistedLivingRoutes.Body(http);
            if (Http.Text(body, "ResourceId") != session.ResourceId)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            if (Find(data, id) != null)
            {
                return Http.ValidationFailure("A timesheet with this id already exists");
            }
            if (!(body?["AssistanceTimesheetItems"] is JsonArray items) || body["Year"] == null || body["Month"] == null)
            {
                return Http.ValidationFailure("Client, year, month and items are required");
            }

            string clientId = Http.Text(body, "ClientId");
            int year = body["Year"].GetValue<int>();
            int month = body["Month"].GetValue<int>();
            var sameMonth = Timesheets(data).Where(t => Http.Text(t, "ResourceId") == session.ResourceId && Http.Text(t, "ClientId") == clientId
                && t["Year"].GetValue<int>() == year && t["Month"].GetValue<int>() == month).ToList();
            if (sameMonth.Count == 0)
            {
                return Http.ValidationFailure("There is no timesheet to report for this client and month");
            }
            if (sameMonth.Any(t => Http.Text(t, "Status") != "Awaiting" && Http.Text(t, "Status") != "Pending"))
            {
                return Http.ValidationFailure("A timesheet for this client and month has already been started");
            }

            foreach (JsonNode notStarted in sameMonth)
            {
                Timesheets(data).Remove(notStarted);
            }
            Timesheets(data).Add(new JsonObject
            {
                ["Id"] = Guid.Parse(id).ToString(),
                ["ResourceId"] = session.ResourceId,
                ["ClientId"] = clientId,
                ["Year"] = year,
                ["Month"] = month,
                ["Status"] = "Unsigned",
                ["UnapprovedClientActivities"] = sameMonth.Any(t => t["UnapprovedClientActivities"]?.GetValue<bool>() == true),
                ["AssistanceTimesheetItems"] = items.DeepClone(),
            });
            return Results.Ok();
        }

        private static IResult Edit(HttpContext http, JsonObject timesheet)
        {
            string status = Http.Text(timesheet, "Status");
            if (status != "Unsigned" && status != "Rejected")
            {
                return Http.ValidationFailure($"A {status.ToLowerInvariant()} timesheet cannot be changed");
            }
            if (!(AssistedLivingRoutes.Body(http)?["AssistanceTimesheetItems"] is JsonArray items))
            {
                return Http.ValidationFailure("The items are required");
            }
            timesheet["AssistanceTimesheetItems"] = items.DeepClone();
            timesheet["Status"] = "Unsigned";
            return Results.Ok();
        }

        private static IResult Delete(CareData data, JsonObject timesheet)
        {
            string status = Http.Text(timesheet, "Status");
            if (status == "Signed" || status == "Cosigned")
            {
                return Http.ValidationFailure("A signed timesheet cannot be deleted");
            }
            timesheet["Id"] = string.Empty;
            timesheet["Status"] = "Awaiting";
            timesheet["AssistanceTimesheetItems"] = new JsonArray();
            return Results.Ok();
        }

        /// <summary>
        /// Runs the handler when the body's resource is the session user, the user signs with this
        /// method and the timesheet is theirs and unsigned.
        /// </summary>
        private static IResult WithSigner(CareData data, HttpContext http, Session session, string id, int signingMethod, Func<JsonObject, IResult> handler)
        {
            if (Http.Text(AssistedLivingRoutes.Body(http), "ResourceId") != session.ResourceId)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            return WithTimesheet(data, session, id, timesheet =>
            {
                if (data.FindResource(session.ResourceId)?.AssistanceSigningMethod != signingMethod)
                {
                    return Http.ValidationFailure("The resource does not sign with this method");
                }
                if (Http.Text(timesheet, "Status") != "Unsigned")
                {
                    return Http.ValidationFailure("Only an unsigned timesheet can be signed");
                }
                return handler(timesheet);
            });
        }

        /// <summary>Mobile BankID signing also approves the timesheet's client activities.</summary>
        private static IResult Sign(JsonObject timesheet, bool approvesClientActivities)
        {
            timesheet["Status"] = "Signed";
            if (approvesClientActivities)
            {
                timesheet["UnapprovedClientActivities"] = false;
            }
            return Results.Ok();
        }

        private static IResult BeginSigning(CareData data, Session session, JsonObject timesheet)
        {
            var order = new SigningOrder
            {
                SessionId = Guid.NewGuid().ToString(),
                ResourceId = session.ResourceId,
                NationalIdNumber = data.FindResource(session.ResourceId).NationalIdNumber,
                Timesheet = timesheet,
                Status = "Pending",
            };
            signingOrders.GetValue(data, d => new List<SigningOrder>()).Add(order);
            return Http.Json(new JsonObject { ["SessionId"] = order.SessionId });
        }

        private static IResult SigningStatus(CareData data, HttpContext http, Session session, string id)
        {
            JsonNode body = AssistedLivingRoutes.Body(http);
            SigningOrder order = signingOrders.GetValue(data, d => new List<SigningOrder>())
                .FirstOrDefault(o => o.SessionId == Http.Text(body, "SessionId"));
            if (order == null || order.ResourceId != session.ResourceId || Http.Text(body, "ResourceId") != session.ResourceId
                || !Guid.TryParse(id, out Guid timesheetId) || Http.Text(order.Timesheet, "Id") != timesheetId.ToString())
            {
                return Http.ValidationFailure("The signing session is not valid");
            }
            return Http.Json(new JsonObject { ["SigningStatus"] = order.Status });
        }

        private static IResult AnswerSigning(CareData data, string nationalIdNumber, string answer)
        {
            lock (data.Lock)
            {
                SigningOrder order = signingOrders.GetValue(data, d => new List<SigningOrder>())
                    .FirstOrDefault(o => o.NationalIdNumber == nationalIdNumber && o.Status == "Pending");
                if (order == null)
                {
                    return Results.NotFound();
                }
                switch (answer)
                {
                    case "Sign":
                        if (Http.Text(order.Timesheet, "Status") != "Unsigned")
                        {
                            order.Status = "Failed";
                            return Http.ValidationFailure("The timesheet can no longer be signed");
                        }
                        Sign(order.Timesheet, true);
                        order.Status = "Done";
                        return Results.Ok();
                    case "Cancel":
                        order.Status = "Failed";
                        return Results.Ok();
                    default:
                        return Results.NotFound();
                }
            }
        }

        /// <summary>A Mobile BankID signing order: Pending until its person answers, then Done or Failed.</summary>
        private class SigningOrder
        {
            public string SessionId { get; set; }
            public string ResourceId { get; set; }
            public string NationalIdNumber { get; set; }
            public JsonObject Timesheet { get; set; }
            public string Status { get; set; }
        }
    }
}
