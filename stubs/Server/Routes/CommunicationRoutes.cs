// Stands in for the care backend's communication API (paths of DalviDex.AssistedLiving.Communication Server/CommunicationApi.cs,
// under {WebServiceURL}/AssistedLiving/V1): online devices, colleagues online and administration
// messages ("resource messages") with their read marks.
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// Every call goes through the versioned group (Api-Key, HMAC) and needs the App-Token of a
    /// registered phone. A resource is online with the PI app on the phone it is logged in on (a
    /// session), and with the apps the seed section "OnlineResources" names on the phones of
    /// "OnlineDevices".
    /// Administration messages come from the seed section "ResourceMessages".
    /// </summary>
    public static class CommunicationRoutes
    {
        /// <summary>The app's number for itself (DalviDex.AssistedLiving.Communication Model/AppType.PI).</summary>
        public const int APP_TYPE_PI = 2;

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            CommunicationData communication = CommunicationData.Of(data);
            RouteGroupBuilder v1 = AssistedLivingRoutes.VersionedGroup(app, data);

            v1.MapGet("/Devices", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithDevice(http, data, null, device =>
            {
                var deviceIds = OnlineStatuses(data, communication, Organizations(http)).Select(s => s.DeviceId).ToHashSet();
                return Http.Json(new { Devices = Devices(data, communication).Where(d => deviceIds.Contains(d.Id)).ToList() });
            })));

            v1.MapGet("/Resources/Online", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithDevice(http, data, null, device =>
                Http.Json(new { OnlineResources = OnlineStatuses(data, communication, Organizations(http)) }))));

            v1.MapGet("/ResourceMessages", AssistedLivingRoutes.Handler(http => AssistedLivingRoutes.WithDevice(http, data, null, device =>
            {
                string sinceText = http.Request.Query["since"].ToString();
                DateTime since = DateTime.MinValue;
                if (sinceText.Length > 0 && !DateTime.TryParse(sinceText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out since))
                {
                    return Http.ValidationFailure("since is not a date");
                }

                HashSet<string> organizationIds = Organizations(http);
                return Http.Json(new
                {
                    ResourceMessages = communication.ResourceMessages
                        .Where(m => organizationIds.Contains(m.OrganizationId) && m.LastChangedAtUtc >= since)
                        .Select(m => MessageJson(data, m))
                        .ToList()
                });
            })));

            v1.MapPut("/ResourceMessages/{messageId}/Read", (HttpContext http, string messageId) => AssistedLivingRoutes.WithDevice(http, data, null, device =>
            {
                string resourceId = Http.Text(AssistedLivingRoutes.Body(http), "ResourceId");
                ResourceMessageSeed message = communication.ResourceMessages.FirstOrDefault(m => m.Id == messageId);
                if (message == null)
                {
                    return Results.NotFound();
                }
                if (!message.Receivers.Any(r => r.ResourceId == resourceId))
                {
                    return Http.ValidationFailure("The resource is not a receiver of the message");
                }
                if (!message.ReadBy.Any(r => r.ResourceId == resourceId))
                {
                    message.ReadBy.Add(new ReadBySeed { ResourceId = resourceId });
                    message.LastChangedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
                }
                return Results.Ok();
            }));
        }

        /// <summary>The organizationId values of the query.</summary>
        private static HashSet<string> Organizations(HttpContext http)
        {
            return http.Request.Query["organizationId"].Select(o => o).ToHashSet();
        }

        /// <summary>The seeded phones and the registered ones (id = device id).</summary>
        private static IEnumerable<OnlineDeviceSeed> Devices(CareData data, CommunicationData communication)
        {
            return communication.OnlineDevices.Concat(data.Devices.Select(d => new OnlineDeviceSeed
            {
                Id = d.DeviceId.ToString(),
                Name = d.DeviceName,
                Phonenumber = d.PhoneNumber,
            }));
        }

        /// <summary>Who is online with which app on which phone, for the resources of the organisations.</summary>
        private static List<OnlineResourceSeed> OnlineStatuses(CareData data, CommunicationData communication, HashSet<string> organizationIds)
        {
            var statuses = communication.OnlineResources
                .Concat(data.Sessions.Select(s => new OnlineResourceSeed { ResourceId = s.ResourceId, DeviceId = s.DeviceId.ToString(), AppType = APP_TYPE_PI }))
                .Where(s => data.FindResource(s.ResourceId)?.OrganizationRoles.Any(o => organizationIds.Contains(o.OrganizationId)) == true);

            return statuses
                .GroupBy(s => (s.ResourceId, s.DeviceId, s.AppType))
                .Select(g => g.First())
                .ToList();
        }

        private static JsonObject MessageJson(CareData data, ResourceMessageSeed message)
        {
            return new JsonObject
            {
                ["Id"] = message.Id,
                ["Message"] = message.Message,
                ["WrittenAt"] = message.WrittenAt,
                ["ValidTo"] = message.ValidTo,
                ["LastChangedAt"] = message.LastChangedAt,
                ["ResourceName"] = message.ResourceName,
                ["RoleTypeName"] = message.RoleTypeName,
                ["OrganizationName"] = data.Organizations.FirstOrDefault(o => o.Id == message.OrganizationId)?.Name ?? string.Empty,
                ["Receivers"] = new JsonArray(message.Receivers.Select(r => (JsonNode)new JsonObject { ["ResourceId"] = r.ResourceId }).ToArray()),
                ["ReadBy"] = new JsonArray(message.ReadBy.Select(r => (JsonNode)new JsonObject { ["ResourceId"] = r.ResourceId }).ToArray()),
            };
        }
    }

    /// <summary>
    /// The communication sections of the seed, and the read marks the app has sent. Every access
    /// goes through CareData.Lock.
    /// </summary>
    public class CommunicationData
    {
        private static readonly ConditionalWeakTable<CareData, CommunicationData> ByCareData = new ConditionalWeakTable<CareData, CommunicationData>();

        public List<OnlineDeviceSeed> OnlineDevices { get; private set; }
        public List<OnlineResourceSeed> OnlineResources { get; private set; }
        public List<ResourceMessageSeed> ResourceMessages { get; private set; }

        /// <summary>The communication data of a running stand-in.</summary>
        public static CommunicationData Of(CareData data)
        {
            return ByCareData.GetValue(data, d => new CommunicationData
            {
                OnlineDevices = CareData.Read<List<OnlineDeviceSeed>>(d.Seed, "OnlineDevices") ?? new List<OnlineDeviceSeed>(),
                OnlineResources = CareData.Read<List<OnlineResourceSeed>>(d.Seed, "OnlineResources") ?? new List<OnlineResourceSeed>(),
                ResourceMessages = CareData.Read<List<ResourceMessageSeed>>(d.Seed, "ResourceMessages") ?? new List<ResourceMessageSeed>(),
            });
        }
    }

    /// <summary>A phone of another app, e.g. a colleague's HomeCare phone.</summary>
    public class OnlineDeviceSeed
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Phonenumber { get; set; } = string.Empty;
    }

    public class OnlineResourceSeed
    {
        public string ResourceId { get; set; } = string.Empty;
        public string DeviceId { get; set; } = string.Empty;
        public int AppType { get; set; }
    }

    /// <summary>An administration message; the times are ISO 8601 UTC texts.</summary>
    public class ResourceMessageSeed
    {
        public string Id { get; set; } = string.Empty;
        public string OrganizationId { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string WrittenAt { get; set; } = string.Empty;
        public string ValidTo { get; set; } = string.Empty;
        public string LastChangedAt { get; set; } = string.Empty;
        public string ResourceName { get; set; } = string.Empty;
        public string RoleTypeName { get; set; } = string.Empty;
        public List<ReadBySeed> Receivers { get; set; } = new List<ReadBySeed>();
        public List<ReadBySeed> ReadBy { get; set; } = new List<ReadBySeed>();

        public DateTime LastChangedAtUtc => DateTime.Parse(LastChangedAt, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }
}
