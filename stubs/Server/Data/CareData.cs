// Stands in for the data of the care backend (the "Renrito Care" server the app registers with):
// loaded from a seed JSON file, changed and extended by what the app sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Stubs.Server.Data
{
    /// <summary>
    /// Everything the stand-in knows: the seed (customer, organisations, groups, staff, clients,
    /// permissions, settings, messages) and what the app has sent since the start (registered
    /// phones, sessions, reports, log lines). Every access goes through <see cref="Lock"/>.
    /// Modules added later read their own seed sections from <see cref="Seed"/>.
    /// </summary>
    public class CareData
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.Never,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public object Lock { get; } = new object();

        /// <summary>The whole seed file, for the sections of other modules.</summary>
        public JsonObject Seed { get; private set; }

        public CustomerSeed Customer { get; private set; }
        public JsonObject Settings { get; private set; }
        public List<OrganizationSeed> Organizations { get; private set; }
        public List<MobilePhoneSeed> MobilePhones { get; private set; }
        public List<ResourceSeed> Resources { get; private set; }
        public List<ClientSeed> Clients { get; private set; }
        public List<GroupSeed> Groups { get; private set; }
        public List<PermissionSeed> Permissions { get; private set; }
        public List<RoleTypeSeed> RoleTypes { get; private set; }
        public List<ClientMessageSeed> ClientMessages { get; private set; }

        // What the app sent.
        public List<Device> Devices { get; } = new List<Device>();
        public List<Session> Sessions { get; } = new List<Session>();
        public List<ReceivedReport> Reports { get; } = new List<ReceivedReport>();
        public List<JsonNode> NotificationRegistrations { get; } = new List<JsonNode>();
        public List<JsonNode> LicenseRequests { get; } = new List<JsonNode>();
        public List<JsonNode> LogLines { get; } = new List<JsonNode>();

        public static CareData Load(string seedFile)
        {
            JsonObject seed = JsonNode.Parse(File.ReadAllText(seedFile)).AsObject();
            return new CareData
            {
                Seed = seed,
                Customer = Read<CustomerSeed>(seed, "Customer") ?? new CustomerSeed(),
                Settings = seed["Settings"]?.AsObject() ?? new JsonObject(),
                Organizations = Read<List<OrganizationSeed>>(seed, "Organizations") ?? new List<OrganizationSeed>(),
                MobilePhones = Read<List<MobilePhoneSeed>>(seed, "MobilePhones") ?? new List<MobilePhoneSeed>(),
                Resources = Read<List<ResourceSeed>>(seed, "Resources") ?? new List<ResourceSeed>(),
                Clients = Read<List<ClientSeed>>(seed, "Clients") ?? new List<ClientSeed>(),
                Groups = Read<List<GroupSeed>>(seed, "Groups") ?? new List<GroupSeed>(),
                Permissions = Read<List<PermissionSeed>>(seed, "Permissions") ?? new List<PermissionSeed>(),
                RoleTypes = Read<List<RoleTypeSeed>>(seed, "RoleTypes") ?? new List<RoleTypeSeed>(),
                ClientMessages = Read<List<ClientMessageSeed>>(seed, "ClientMessages") ?? new List<ClientMessageSeed>(),
            };
        }

        /// <summary>Reads one section of the seed file; null when the section is missing.</summary>
        public static T Read<T>(JsonObject seed, string section)
        {
            return seed[section] == null ? default : seed[section].Deserialize<T>(JsonOptions);
        }

        public Device FindDeviceByAppToken(string appToken)
        {
            return string.IsNullOrEmpty(appToken) ? null : Devices.FirstOrDefault(d => d.AppToken == appToken);
        }

        public Session FindSession(string sessionToken)
        {
            return string.IsNullOrEmpty(sessionToken) ? null : Sessions.FirstOrDefault(s => s.SessionToken == sessionToken);
        }

        public ClientSeed FindClient(string clientId)
        {
            return Clients.FirstOrDefault(c => c.Id == clientId);
        }

        public ResourceSeed FindResource(string resourceId)
        {
            return Resources.FirstOrDefault(r => r.Id == resourceId);
        }

        public List<JsonNode> ReceivedLogLines()
        {
            lock (Lock)
            {
                return LogLines.ToList();
            }
        }

        public List<ReceivedReport> ReportsOfType(string type)
        {
            lock (Lock)
            {
                return Reports.Where(r => r.Type == type).ToList();
            }
        }
    }

    public class CustomerSeed
    {
        public string Name { get; set; } = string.Empty;
        public string ApiKey { get; set; } = string.Empty;
        /// <summary>When true, registration turns on HMAC signing and login hands out a key.</summary>
        public bool EnableDataEncryption { get; set; }
        public int UsedLockProtocols { get; set; }
        public string ApplicationName { get; set; } = "CareBackend";
        public string ApplicationVersion { get; set; } = "1.0.0";
    }

    public class OrganizationSeed
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }

    /// <summary>A phone the backend knows before it registers (for the unregistered settings).</summary>
    public class MobilePhoneSeed
    {
        public string Identifier { get; set; } = string.Empty;
        public string BluetoothAddress { get; set; } = string.Empty;
    }

    public class OrganizationRoleSeed
    {
        public string OrganizationId { get; set; } = string.Empty;
        public string RoleTypeId { get; set; } = string.Empty;
    }

    /// <summary>A staff member; Password is the plain password, sent to the app only as a salted hash.</summary>
    public class ResourceSeed
    {
        public string Id { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string NationalIdNumber { get; set; } = string.Empty;
        public string LoginName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string Salt { get; set; } = string.Empty;
        public int PasswordMode { get; set; } = 1;
        public bool MustChangePassword { get; set; }
        public int AssistanceSigningMethod { get; set; } = 1;
        public List<OrganizationRoleSeed> OrganizationRoles { get; set; } = new List<OrganizationRoleSeed>();
    }

    public class ClientAssociationSeed
    {
        public int OrganizationId { get; set; }
    }

    public class ClientSeed
    {
        public string Id { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string NationalIdNumber { get; set; } = string.Empty;
        public string ExternalId { get; set; } = string.Empty;
        public string QRCode { get; set; } = string.Empty;
        public bool ConfidentialityFlagged { get; set; }
        public int ClientNumber { get; set; }
        public List<JsonObject> Addresses { get; set; } = new List<JsonObject>();
        public List<JsonObject> PhoneNumbers { get; set; } = new List<JsonObject>();
        public List<JsonObject> Comments { get; set; } = new List<JsonObject>();
        public List<ClientAssociationSeed> Associations { get; set; } = new List<ClientAssociationSeed>();
    }

    public class GroupSeed
    {
        public string Id { get; set; } = string.Empty;
        public string OrganizationId { get; set; } = string.Empty;
        public List<string> ResourceIds { get; set; } = new List<string>();
        public List<string> ClientIds { get; set; } = new List<string>();
        public List<string> LockIds { get; set; } = new List<string>();
        public List<string> LocationIds { get; set; } = new List<string>();
        public List<string> KeySafeIds { get; set; } = new List<string>();
        public List<string> MedicineCabinetIds { get; set; } = new List<string>();
    }

    public class PermissionSeed
    {
        public string Value { get; set; } = string.Empty;
    }

    public class RoleTypeSeed
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public List<PermissionSeed> Permissions { get; set; } = new List<PermissionSeed>();
    }

    public class ReadBySeed
    {
        public string ResourceId { get; set; } = string.Empty;
    }

    public class ClientMessageSeed
    {
        public string InternalId { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public string WrittenAt { get; set; } = string.Empty;
        public List<ReadBySeed> ReadBy { get; set; } = new List<ReadBySeed>();
    }

    /// <summary>A phone that registered with the backend.</summary>
    public class Device
    {
        public int DeviceId { get; set; }
        public string Identifier { get; set; } = string.Empty;
        public string DeviceName { get; set; } = string.Empty;
        public string PhoneNumber { get; set; } = string.Empty;
        public string BluetoothAddress { get; set; } = string.Empty;
        public string AppVersion { get; set; } = string.Empty;
        public string ExternalId { get; set; } = string.Empty;
        public string AppToken { get; set; } = string.Empty;
        public bool EnableDataEncryption { get; set; }
        /// <summary>The key of the latest login when encryption is on; requests are then signed with it.</summary>
        public string DataEncryptionKey { get; set; } = string.Empty;
    }

    public class Session
    {
        public string SessionToken { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
        public int DeviceId { get; set; }
    }

    public class ReceivedReport
    {
        public string Type { get; set; } = string.Empty;
        public int DeviceId { get; set; }
        public DateTime ReceivedAtUtc { get; set; }
        public JsonNode Body { get; set; }
    }
}
