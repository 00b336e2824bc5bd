// Stands in for the care backend's AssistedLiving API (paths of DalviDex.AssistedLiving Server/AssistedLivingApi.cs,
// under {WebServiceURL}/AssistedLiving/V1, and the heartbeat at {WebServiceURL}/Heartbeat).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Stubs.Server.Data;

namespace Stubs.Server.Routes
{
    /// <summary>
    /// Every versioned call needs the customer's Api-Key; all but registration need the App-Token
    /// handed out at registration; the calls of a logged-in user need the Session-Token handed out
    /// at login. A request signed with HMAC-SHA256 is checked against the key of the phone's
    /// latest login.
    /// </summary>
    public static class AssistedLivingRoutes
    {
        public const string BasePath = "/AssistedLiving/V1";

        private const string HEADER_API_KEY = "Api-Key";
        private const string HEADER_APP_TOKEN = "App-Token";
        private const string HEADER_SESSION_TOKEN = "Session-Token";
        private const string HMAC_SCHEME = "HMAC-SHA256";

        public static void Map(IEndpointRouteBuilder app, CareData data)
        {
            app.MapGet("/Heartbeat", () => Http.Json(new JsonObject
            {
                ["ApplicationName"] = data.Customer.ApplicationName,
                ["ApplicationVersion"] = data.Customer.ApplicationVersion,
                ["ServerTimeUtc"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffff"),
            }));

            RouteGroupBuilder v1 = VersionedGroup(app, data);

            // Registration
            v1.MapPost("/MobilePhones/Register", Handler(http => Register(http, data)));
            v1.MapGet("/MobilePhones/UnregisteredSettings", (string identifier) => UnregisteredSettings(identifier, data));
            v1.MapGet("/MobilePhones/{deviceId}/Settings", (HttpContext http, string deviceId) => WithDevice(http, data, deviceId, device => Settings(http, data)));
            v1.MapGet("/MobilePhones/{deviceId}/Organizations", (HttpContext http, string deviceId) => WithDevice(http, data, deviceId, device =>
                Http.Json(new { Organizations = data.Organizations })));
            v1.MapPost("/Notifications/Register", Handler(http => WithDevice(http, data, null, device => RegisterForNotifications(http, data, device))));

            // Cached data, filtered by the organisations asked for
            v1.MapGet("/Clients", Handler(http => WithDevice(http, data, null, device =>
                Http.Json(new { Clients = data.Clients.Where(c => c.Associations.Any(a => Organizations(http).Contains(a.OrganizationId.ToString()))).ToList() }))));
            v1.MapGet("/Resources", Handler(http => WithDevice(http, data, null, device =>
                Http.Json(new { Resources = data.Resources.Where(r => r.OrganizationRoles.Any(o => Organizations(http).Contains(o.OrganizationId))).Select(ResourceJson).ToList() }))));
            v1.MapGet("/Groups", Handler(http => WithDevice(http, data, null, device =>
                Http.Json(new { Groups = data.Groups.Where(g => Organizations(http).Contains(g.OrganizationId)).ToList() }))));
            v1.MapGet("/Permissions", Handler(http => WithDevice(http, data, null, device => Http.Json(new { Permissions = data.Permissions }))));
            v1.MapGet("/RoleTypes", Handler(http => WithDevice(http, data, null, device => Http.Json(new { RoleTypes = data.RoleTypes }))));

            // Client messages
            v1.MapGet("/ClientMessages", Handler(http => WithDevice(http, data, null, device =>
            {
                var clientIds = data.Clients.Where(c => c.Associations.Any(a => Organizations(http).Contains(a.OrganizationId.ToString()))).Select(c => c.Id).ToHashSet();
                return Http.Json(new { ClientMessages = data.ClientMessages.Where(m => clientIds.Contains(m.ClientId)).ToList() });
            })));
            v1.MapGet("/Clients/{clientId}/ClientMessages", (HttpContext http, string clientId) => WithDevice(http, data, null, device =>
                data.FindClient(clientId) == null
                    ? Results.NotFound()
                    : Http.Json(new { ClientMessages = data.ClientMessages.Where(m => m.ClientId == clientId).ToList() })));
            v1.MapPut("/ClientMessages/{messageId}", (HttpContext http, string messageId) => WithSession(http, data, session => CreateClientMessage(http, data, messageId)));
            v1.MapPut("/ClientMessages/{messageId}/Read", (HttpContext http, string messageId) => WithSession(http, data, session => MarkClientMessageRead(http, data, messageId)));
            v1.MapDelete("/ClientMessages/{messageId}", (HttpContext http, string messageId) => WithSession(http, data, session =>
                data.ClientMessages.RemoveAll(m => m.InternalId == messageId) == 0 ? Results.NotFound() : Results.Ok()));

            // Reports
            v1.MapPut("/Reports/AppVersion", Handler(http => WithDevice(http, data, null, device => StoreReport(http, data, device, "AppVersion"))));
            v1.MapPost("/Reports/ResourceLoggedInOffline", Handler(http => WithDevice(http, data, null, device => StoreReport(http, data, device, "ResourceLoggedInOffline"))));
            v1.MapPost("/Reports/ResourceLoggedOutOffline", Handler(http => WithDevice(http, data, null, device => StoreReport(http, data, device, "ResourceLoggedOutOffline"))));
            v1.MapPost("/Reports/ClientInformationViewed", Handler(http => WithDevice(http, data, null, device => StoreReport(http, data, device, "ClientInformationViewed"))));

            // Login, logout and password
            v1.MapPost("/Login", Handler(http => WithDevice(http, data, null, device => Login(http, data, device))));
            v1.MapPost("/Logout", Handler(http => WithSession(http, data, session =>
            {
                data.Sessions.Remove(session);
                return Results.Ok();
            })));
            v1.MapPost("/Resources/{resourceId}/ChangePassword", (HttpContext http, string resourceId) => WithSession(http, data, session => ChangePassword(http, data, session, resourceId)));
        }

        /// <summary>
        /// The routes under {WebServiceURL}/AssistedLiving/V1, which need the customer's Api-Key
        /// and, when signed, a valid HMAC signature. Other modules map their paths on a group made
        /// here.
        /// </summary>
        internal static RouteGroupBuilder VersionedGroup(IEndpointRouteBuilder app, CareData data)
        {
            RouteGroupBuilder group = app.MapGroup(BasePath);
            group.AddEndpointFilter(async (context, next) =>
            {
                HttpContext http = context.HttpContext;
                if (http.Request.Headers[HEADER_API_KEY].ToString() != data.Customer.ApiKey)
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }
                if (!await VerifySignature(http, data))
                {
                    return Results.Unauthorized();
                }
                return await next(context);
            });
            return group;
        }

        /// <summary>
        /// Typed as a route handler, so the IResult is written to the response (a bare
        /// HttpContext lambda would bind as a RequestDelegate and drop it).
        /// </summary>
        internal static Delegate Handler(Func<HttpContext, Task<IResult>> handler)
        {
            return handler;
        }

        /// <summary>The organizationId values of the query, e.g. "?organizationId=1&amp;organizationId=2".</summary>
        private static HashSet<string> Organizations(HttpContext http)
        {
            return http.Request.Query["organizationId"].Select(o => o).ToHashSet();
        }

        /// <summary>
        /// Runs the handler for the phone the App-Token belongs to, under the data lock. A path
        /// device id must be that phone's. The JSON body is read first and kept in Items["body"].
        /// </summary>
        internal static async Task<IResult> WithDevice(HttpContext http, CareData data, string pathDeviceId, Func<Device, IResult> handler)
        {
            http.Items["body"] = await Http.ReadJson(http.Request);
            lock (data.Lock)
            {
                Device device = data.FindDeviceByAppToken(http.Request.Headers[HEADER_APP_TOKEN].ToString());
                if (device == null || (pathDeviceId != null && pathDeviceId != device.DeviceId.ToString()))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }
                // A Session-Token that is sent must still be known, even where the phone alone would do.
                string sessionToken = http.Request.Headers[HEADER_SESSION_TOKEN].ToString();
                if (!string.IsNullOrEmpty(sessionToken) && data.FindSession(sessionToken) == null)
                {
                    return Results.Unauthorized();
                }
                return handler(device);
            }
        }

        /// <summary>Like WithDevice, for a logged-in user's Session-Token.</summary>
        internal static Task<IResult> WithSession(HttpContext http, CareData data, Func<Session, IResult> handler)
        {
            return WithDevice(http, data, null, device =>
            {
                Session session = data.FindSession(http.Request.Headers[HEADER_SESSION_TOKEN].ToString());
                if (session == null || session.DeviceId != device.DeviceId)
                {
                    return Results.Unauthorized();
                }
                return handler(session);
            });
        }

        internal static JsonNode Body(HttpContext http)
        {
            return http.Items["body"] as JsonNode;
        }

        private static async Task<IResult> Register(HttpContext http, CareData data)
        {
            JsonNode body = await Http.ReadJson(http.Request);
            string identifier = Http.Text(body, "Identifier");
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return Http.ValidationFailure("Identifier is missing");
            }

            lock (data.Lock)
            {
                // A phone registering again keeps its device id and gets a new app token.
                Device device = data.Devices.FirstOrDefault(d => d.Identifier == identifier);
                if (device == null)
                {
                    device = new Device { DeviceId = 1001 + data.Devices.Count, Identifier = identifier };
                    data.Devices.Add(device);
                }
                device.DeviceName = Http.Text(body, "DeviceName");
                device.PhoneNumber = Http.Text(body, "PhoneNumber");
                device.BluetoothAddress = Http.Text(body, "BluetoothAddress");
                device.AppVersion = Http.Text(body, "AppVersion");
                device.ExternalId = Http.Text(body, "ExternalId");
                device.EnableDataEncryption = data.Customer.EnableDataEncryption;
                device.DataEncryptionKey = string.Empty;
                device.AppToken = CreateAppToken(device, data.Customer.ApiKey);

                return Http.Json(new JsonObject
                {
                    ["DeviceId"] = device.DeviceId.ToString(),
                    ["App-Token"] = device.AppToken,
                    ["EnableDataEncryption"] = device.EnableDataEncryption,
                });
            }
        }

        /// <summary>A JWT whose payload names the phone's installation, signed with the customer's API key.</summary>
        private static string CreateAppToken(Device device, string secret)
        {
            string header = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "HS256", typ = "JWT" }));
            string payload = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new
            {
                DeviceId = device.DeviceId.ToString(),
                InstallationId = Guid.NewGuid().ToString(),
                iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            }));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                string signature = Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(header + "." + payload)));
                return header + "." + payload + "." + signature;
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static IResult UnregisteredSettings(string identifier, CareData data)
        {
            lock (data.Lock)
            {
                string bluetoothAddress = data.MobilePhones.FirstOrDefault(p => p.Identifier == identifier)?.BluetoothAddress
                    ?? data.Devices.FirstOrDefault(d => d.Identifier == identifier)?.BluetoothAddress;

                return Http.Json(new JsonObject
                {
                    ["Settings"] = new JsonObject
                    {
                        ["UsedLockProtocols"] = data.Customer.UsedLockProtocols,
                        ["MobilePhone"] = string.IsNullOrEmpty(bluetoothAddress) ? null : new JsonObject { ["BluetoothAddress"] = bluetoothAddress },
                    }
                });
            }
        }

        /// <summary>The seed settings; a log server URL given as a path is made an address on this host.</summary>
        private static IResult Settings(HttpContext http, CareData data)
        {
            JsonObject settings = data.Settings.DeepClone().AsObject();
            foreach (string name in new[] { "UrlToLogServer", "UrlToLighthouseDrive" })
            {
                string path = settings[name]?.ToString() ?? string.Empty;
                if (path.StartsWith("/"))
                {
                    settings[name] = $"{http.Request.Scheme}://{http.Request.Host}{path}";
                }
            }
            return Http.Json(new JsonObject { ["Settings"] = settings });
        }

        private static IResult RegisterForNotifications(HttpContext http, CareData data, Device device)
        {
            JsonNode body = Body(http);
            if (body?["DeviceId"]?.GetValue<int>() != device.DeviceId || string.IsNullOrEmpty(Http.Text(body, "PushChannel")))
            {
                return Http.ValidationFailure("DeviceId or PushChannel is not valid");
            }
            data.NotificationRegistrations.Add(body);
            return Results.Ok();
        }

        private static JsonObject ResourceJson(ResourceSeed resource)
        {
            string salt = string.IsNullOrEmpty(resource.Salt) ? "salt" + resource.Id : resource.Salt;
            return new JsonObject
            {
                ["Id"] = resource.Id,
                ["FirstName"] = resource.FirstName,
                ["LastName"] = resource.LastName,
                ["NationalIdNumber"] = resource.NationalIdNumber,
                ["LoginName"] = resource.LoginName,
                ["Password"] = new JsonObject
                {
                    ["Mode"] = resource.PasswordMode,
                    ["Value"] = HashPassword(resource.Password, salt),
                    ["Salt"] = salt,
                },
                ["OrganizationRoles"] = JsonSerializer.SerializeToNode(resource.OrganizationRoles, CareData.JsonOptions),
                ["AssistanceSigningMethod"] = resource.AssistanceSigningMethod,
            };
        }

        /// <summary>SHA-256 of the password followed by the salt, as upper-case hex: the form the app compares.</summary>
        public static string HashPassword(string password, string salt)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password + salt)));
        }

        private static IResult CreateClientMessage(HttpContext http, CareData data, string messageId)
        {
            JsonNode body = Body(http);
            string clientId = Http.Text(body, "ClientId");
            string resourceId = Http.Text(body, "ResourceId");
            string text = Http.Text(body, "Text");

            if (data.ClientMessages.Any(m => m.InternalId == messageId))
            {
                return Http.ValidationFailure("The client message already exists");
            }
            if (data.FindClient(clientId) == null || data.FindResource(resourceId) == null || string.IsNullOrWhiteSpace(text))
            {
                return Http.ValidationFailure("Client, resource or text is not valid");
            }

            data.ClientMessages.Add(new ClientMessageSeed
            {
                InternalId = messageId,
                ClientId = clientId,
                ResourceId = resourceId,
                Text = text,
                WrittenAt = Http.Text(body, "WrittenAt"),
            });
            return Results.Ok();
        }

        private static IResult MarkClientMessageRead(HttpContext http, CareData data, string messageId)
        {
            string resourceId = Http.Text(Body(http), "ResourceId");
            ClientMessageSeed message = data.ClientMessages.FirstOrDefault(m => m.InternalId == messageId);
            if (message == null)
            {
                return Results.NotFound();
            }
            if (data.FindResource(resourceId) == null)
            {
                return Http.ValidationFailure("Resource is not valid");
            }
            if (!message.ReadBy.Any(r => r.ResourceId == resourceId))
            {
                message.ReadBy.Add(new ReadBySeed { ResourceId = resourceId });
            }
            return Results.Ok();
        }

        private static IResult StoreReport(HttpContext http, CareData data, Device device, string type)
        {
            JsonNode body = Body(http);
            if (body == null)
            {
                return Http.ValidationFailure("The report is empty");
            }
            if (type == "AppVersion")
            {
                device.AppVersion = Http.Text(body, "Version");
            }
            data.Reports.Add(new ReceivedReport { Type = type, DeviceId = device.DeviceId, ReceivedAtUtc = DateTime.UtcNow, Body = body });
            return Results.Ok();
        }

        private static IResult Login(HttpContext http, CareData data, Device device)
        {
            JsonNode body = Body(http);
            string loginName = Http.Text(body, "LoginName");
            ResourceSeed resource = data.Resources.FirstOrDefault(r => string.Equals(r.LoginName, loginName, StringComparison.OrdinalIgnoreCase));
            if (resource == null || resource.Password != Http.Text(body, "Password"))
            {
                return Http.ValidationFailure("Wrong login name or password");
            }

            var session = new Session { SessionToken = Guid.NewGuid().ToString("N"), ResourceId = resource.Id, DeviceId = device.DeviceId };
            data.Sessions.Add(session);

            if (device.EnableDataEncryption)
            {
                device.DataEncryptionKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            }

            return Http.Json(new JsonObject
            {
                ["Session-Token"] = session.SessionToken,
                ["MustChangePassword"] = resource.MustChangePassword,
                ["DataEncryptionKey"] = device.EnableDataEncryption ? device.DataEncryptionKey : string.Empty,
            });
        }

        private static IResult ChangePassword(HttpContext http, CareData data, Session session, string resourceId)
        {
            if (session.ResourceId != resourceId)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            JsonNode body = Body(http);
            string newPassword = Http.Text(body, "NewPassword");
            if (string.IsNullOrEmpty(newPassword))
            {
                return Http.ValidationFailure("The new password is empty");
            }
            if (newPassword != Http.Text(body, "ConfirmedNewPassword"))
            {
                return Http.ValidationFailure("The passwords do not match");
            }
            ResourceSeed resource = data.FindResource(resourceId);
            resource.Password = newPassword;
            resource.MustChangePassword = false;
            return Results.Ok();
        }

        /// <summary>
        /// A request carrying "Authorization: HMAC-SHA256 deviceId:time:signature" (the form of
        /// SharedCore's HmacSha256Authenticator) must be signed with the key of its phone's latest
        /// login over the method, the path and query, the time and the body, one per line. The time
        /// holds colons itself, so the device id ends at the first colon and the signature starts
        /// after the last. Unsigned requests pass.
        /// </summary>
        private static async Task<bool> VerifySignature(HttpContext http, CareData data)
        {
            string authorization = http.Request.Headers.Authorization.ToString();
            if (!authorization.StartsWith(HMAC_SCHEME + " "))
            {
                return true;
            }

            string credentials = authorization.Substring(HMAC_SCHEME.Length + 1);
            int first = credentials.IndexOf(':');
            int last = credentials.LastIndexOf(':');
            if (first < 0 || last <= first)
            {
                return false;
            }
            string deviceId = credentials.Substring(0, first);
            string time = credentials.Substring(first + 1, last - first - 1);
            string signature = credentials.Substring(last + 1);

            string key;
            lock (data.Lock)
            {
                Device device = data.FindDeviceByAppToken(http.Request.Headers[HEADER_APP_TOKEN].ToString());
                if (device == null || device.DeviceId.ToString() != deviceId || string.IsNullOrEmpty(device.DataEncryptionKey))
                {
                    return false;
                }
                key = device.DataEncryptionKey;
            }

            http.Request.EnableBuffering();
            string body = await new System.IO.StreamReader(http.Request.Body).ReadToEndAsync();
            http.Request.Body.Position = 0;

            string pathAndQuery = http.Features.Get<IHttpRequestFeature>().RawTarget;
            string signedText = string.Join("\n", http.Request.Method, pathAndQuery, time, body);
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signedText))) == signature;
            }
        }
    }
}
