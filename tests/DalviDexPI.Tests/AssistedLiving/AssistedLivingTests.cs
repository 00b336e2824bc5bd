using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Logging.Lighthouse;
using Xunit;

namespace DalviDexPI.Tests.AssistedLiving
{
    /// <summary>
    /// Every class tagged with AssistedLivingCollection.Name joins one xUnit collection, so these
    /// tests never run in parallel with the communication or lock tests.
    /// </summary>
    [Collection(AssistedLivingCollection.Name)]
    public class AssistedLivingTests
    {
        /// <summary>
        /// Start gives a core that is not yet registered. The licence key is refused, but the
        /// backend still records exactly one licence request carrying that key.
        /// </summary>
        [Fact]
        public async Task ALicenceKeyIsRefusedByTheLicenceServerAndLeavesThePhoneUnregistered()
        {
            using AssistedLivingTestCore core = await AssistedLivingTestCore.Start();

            // The refusal comes out of the request as a SharedCoreException, not as a flag on
            // ApplicationRegistrationResponse.
            SharedCoreException refused = await Assert.ThrowsAsync<SharedCoreException>(() =>
                core.ProcessRequest<AssistedLivingTestCore.RegistrationRequest, ApplicationRegistrationResponse>(
                    new AssistedLivingTestCore.RegistrationRequest(null) { LicenseKey = "ABCD-1234" }));

            Assert.Equal(SharedCoreErrorCode.LicenseRegistrationFailed, refused.GetEnumErrorCode());
            // A failed registration must not leave the core half registered.
            Assert.False(core.IsCoreRegistered());
            Assert.Equal("ABCD-1234", Assert.Single(core.Backend.Data.LicenseRequests)["LicenseKey"].ToString());
        }

        [Fact]
        public async Task BasicLoginChecksThePasswordAndAuthorizesWithoutExpiry()
        {
            using AssistedLivingTestCore core = await AssistedLivingTestCore.StartRegistered();
            // The same Authorization object is read before and after the login, so the assertions
            // see its state change in place.
            var authorization = core.AssistedLivingManager.Authorization;

            // A wrong password is reported with LOGIN_NO_SERVER and leaves the authorization
            // unset.
            SharedCoreException refused = await Assert.ThrowsAsync<SharedCoreException>(() => core.Login("anna", "wrong"));
            Assert.Equal(SharedCoreErrorCode.LOGIN_NO_SERVER, refused.GetEnumErrorCode());
            Assert.False(authorization.IsAuthorized);

            // "ANNA" in upper case still logs in, so the user name is matched here without regard
            // to case.
            AuthenticateResponse response = await core.Login("ANNA", "1234");

            Assert.True(response.IsLoggedInOnline);
            Assert.True(authorization.IsAuthorized);
            Assert.Equal("101", authorization.CurrentUserId);
            Assert.Equal("1", authorization.CurrentOrganizationId);
            // DateTime.MaxValue is how a basic login shows that its authorization has no expiry.
            Assert.Equal(DateTime.MaxValue, authorization.AuthorizationExpiresAt);
            Assert.Contains(core.Backend.Data.Sessions, s => s.ResourceId == "101");
        }

        [Fact]
        public async Task ClientsAreLimitedToTheResourcesGroupsAndFoundByExternalId()
        {
            using AssistedLivingTestCore core = await AssistedLivingTestCore.StartRegistered();
            // The cache is synchronised before logging in, because the client queries read from
            // it.
            Assert.True(await core.AssistedLivingManager.Cache.SynchronizeCache());
            await core.Login();

            // The cache holds four clients, but only two are returned, which limits the list to
            // the logged-in resource's groups.
            GetClientsResponse all = await core.Run<GetClientsRequest, GetClientsResponse>(new GetClientsRequest());
            // The filter "KAR" matches "Karin Andersson" (id 201) but not "Olof Nilsson".
            GetClientsResponse filtered = await core.Run<GetClientsRequest, GetClientsResponse>(new GetClientsRequest { ClientSearchFilter = "KAR" });
            // "EXT-999" matches no client and is dropped from the result without an error.
            GetClientsResponse byExternalId = await core.Run<GetClientsByExternalIdsRequest, GetClientsResponse>(
                new GetClientsByExternalIdsRequest { ExternalIds = { "EXT-203", "EXT-999" } });

            Assert.Equal(new[] { "Karin Andersson", "Olof Nilsson" }, all.Clients.Select(c => c.Fullname));
            Assert.Equal(new[] { "201" }, filtered.Clients.Select(c => c.ObjectId));
            Assert.Equal(new[] { "203" }, byExternalId.Clients.Select(c => c.ObjectId));
        }

        [Fact]
        public async Task AQueuedReportIsSentByTheReportSyncAndStoredByTheBackend()
        {
            using AssistedLivingTestCore core = await AssistedLivingTestCore.StartRegistered();

            // With ImmediateSync false the report is only queued, so the backend has none right
            // after the call.
            await core.Run<CreateReportRequest, CreateReportResponse>(
                new CreateReportRequest(new AppVersionReport { DeviceId = "1001", Version = "2.0.0" }) { ImmediateSync = false });
            Assert.Empty(core.Backend.Data.ReportsOfType("AppVersion"));

            // One timer tick runs the report sync, which sends the queued report.
            await core.AssistedLivingManager.TimerTicked();

            var stored = Assert.Single(core.Backend.Data.ReportsOfType("AppVersion"));
            Assert.Equal("2.0.0", stored.Body["Version"].ToString());
            Assert.Equal("1001", stored.Body["DeviceId"].ToString());
        }

        [Fact]
        public async Task TheCacheSyncFillsTheStoreAndRollsBackAsAWhole()
        {
            using AssistedLivingTestCore core = await AssistedLivingTestCore.StartRegistered();
            var model = core.AssistedLivingManager.Model;

            // A new core has no valid cache until its first synchronisation.
            Assert.False(core.AssistedLivingManager.Cache.IsCacheValid());
            Assert.True(await core.AssistedLivingManager.Cache.SynchronizeCache());

            Assert.True(core.AssistedLivingManager.Cache.IsCacheValid());
            Assert.Equal(4, (await model.GetAllClients()).Count);
            Assert.Equal("Storgatan 1", Assert.Single(await model.GetClientAddressesForClient("201")).MainAddress);
            Assert.Equal("+46701234567", Assert.Single(await model.GetClientPhoneNumbersForClient("201")).Number);
            Assert.Equal(3, (await model.GetAllResources()).Count);
            Assert.Equal(2, (await model.GetAllOrganizations()).Count);
            Assert.Equal(3, (await model.GetGroupsForResource("102")).Count);

            // With no organisations on the backend, the phone belongs to none, so the next sync
            // has to fail.
            lock (core.Backend.Data.Lock)
            {
                core.Backend.Data.Organizations.Clear();
            }
            AssistedLivingException failed = await Assert.ThrowsAsync<AssistedLivingException>(() => core.AssistedLivingManager.Cache.SynchronizeCache());

            // Counts from the first sync are unchanged after the failure, so a failed sync leaves
            // the previous store in place as a whole.
            Assert.Equal(AssistedLivingErrorCode.PhoneNotInOrganisation, failed.GetEnumErrorCode());
            Assert.Equal(4, (await model.GetAllClients()).Count);
            Assert.Equal(2, (await model.GetAllOrganizations()).Count);
        }

        [Fact]
        public async Task WithDataEncryptionTheCallsAfterLoginAreSignedWithTheLoginKey()
        {
            using AssistedLivingTestCore core = await AssistedLivingTestCore.StartRegistered(data => data.Customer.EnableDataEncryption = true);

            // The calls after this login are signed with the key the login establishes.
            await core.Login("erik", "5678");
            Assert.True(await core.AssistedLivingManager.Cache.SynchronizeCache());

            lock (core.Backend.Data.Lock)
            {
                // Changing the device's key on the backend alone makes the next sync fail, which
                // shows the call depended on that key.
                core.Backend.Data.Devices.Single().DataEncryptionKey = "a key the phone does not have";
            }
            await Assert.ThrowsAsync<AssistedLivingException>(() => core.AssistedLivingManager.Cache.SynchronizeCache());
        }

        [Fact]
        public async Task TheLogServerOfTheAppSettingsReceivesTheLogLines()
        {
            using AssistedLivingTestCore core = await AssistedLivingTestCore.StartRegistered(data =>
            {
                // Log level 3 and the log-server path come from the app settings that the core
                // receives.
                data.Settings["LogLevel"] = 3;
                data.Settings["UrlToLogServer"] = "/Lighthouse/Logs";
            });
            try
            {
                Logger.Warn("LighthouseTest", "A line for the log server");

                // The line is shipped asynchronously, so the test polls up to 50 × 100 ms (about 5
                // s) until a message ends with the text.
                for (int i = 0; i < 50 && !core.Backend.Data.ReceivedLogLines().Any(l => (l["Message"]?.ToString() ?? string.Empty).EndsWith("A line for the log server")); i++)
                {
                    await Task.Delay(100);
                }

                // EndsWith is used because the stored message can carry a prefix before the logged
                // text.
                Assert.Contains(core.Backend.Data.ReceivedLogLines(), l => l["Tag"]?.ToString() == "LighthouseTest" && l["Message"].ToString().EndsWith("A line for the log server"));
            }
            finally
            {
                // Lighthouse logging is switched off in finally, so tests that run later do not
                // ship log lines.
                Logger.ConfigureLighthouse(new LighthouseTargetConfig { IsEnabled = false });
            }
        }
    }
}
