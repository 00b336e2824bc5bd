/*
 * Tests of the digital-key model against seeded lock data. Each test starts a logged-in
 * DigitalKeyTestCore, sometimes editing the seed through the callback given to StartLoggedIn
 * first. It then reads the model, runs a request through core.Run, or drives the cache sync and
 * the timer tick by hand. Assertions check either the model's answers or what the backend stub
 * stored, so both the reading side and the sending side of the cache are covered.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.Response;
using DalviDexPI.Tests.AssistedLiving;
using Xunit;

namespace DalviDexPI.Tests.DigitalKey
{
    /// <summary>
    /// The tests belong to the collection named by AssistedLivingCollection.Name, and xUnit never
    /// runs two tests of one collection at the same time.
    /// </summary>
    [Collection(AssistedLivingCollection.Name)]
    public class LockDataTests
    {
        [Fact]
        public async Task TheCacheSyncFillsLocksAccessesAndClientMappings()
        {
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();
            var model = core.DigitalKeyManager.Model;

            Lock lock1001 = await model.GetLockByObjectId("1001");
            // Comparing one tuple checks all five lock fields in a single assertion, and a failure
            // shows every field side by side.
            Assert.Equal(("KE38000001", "001A7DDA7101", LockProtocolType.Tyra, LockTransportType.BLE, LockCategoryType.ClientLock),
                (lock1001.SerialNumber, lock1001.DeviceAddress, lock1001.Protocol, lock1001.Transport, lock1001.Category));
            // Lock 1001 keeps three accesses after the start's sync; the timer test below expects
            // the same count once other accesses have expired.
            Assert.Equal(3, (await model.GetAllAccessItemForLock("1001")).Count);

            // Each mapping query must return exactly the listed ids in that order, so an extra or
            // missing mapping fails the test.
            Assert.Equal(new[] { "1001" }, (await model.GetLocksByClientId("201")).Select(l => l.ObjectId));
            Assert.Equal(new[] { "1002" }, (await model.GetLocksByLocationId("401")).Select(l => l.ObjectId));
            Assert.Equal(new[] { "401" }, (await model.GetLocationsForClient("204")).Select(l => l.ObjectId));
            Assert.Equal(new[] { "501" }, (await model.GetKeySafesForClient("201")).Select(k => k.ObjectId));
            Assert.Equal("801", (await model.GetLockBlacklistForLock("1002")).ObjectId);
        }

        /// <summary>
        /// Lock 1004 is given clients 201 and 204, and cabinet 601 is added to group 301. The
        /// request for cabinet 601 must still return only 201.
        /// </summary>
        [Fact]
        public async Task AMedicineCabinetListsOnlyTheResidentsTheUserMayView()
        {
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn(data =>
            {
                data.Groups.Single(g => g.Id == "301").MedicineCabinetIds.Add("601");
                // Single throws unless exactly one seeded lock has Id 1004, so a change to the
                // seed file fails here rather than silently editing nothing.
                data.Seed["Locks"].AsArray().Single(l => l["Id"].ToString() == "1004")["ClientIds"] = new JsonArray("201", "204");
            });

            GetClientsResponse response = await core.Run<GetClientsByMedicineCabinetRequest, GetClientsResponse>(new GetClientsByMedicineCabinetRequest { MedicineCabinetId = "601" });

            Assert.Equal(new[] { "201" }, response.Clients.Select(c => c.ObjectId));
        }

        /// <summary>
        /// Two schedules are seeded, 1101 for organisation 1 and 1102 for organisation 2.
        /// </summary>
        [Fact]
        public async Task SyncingTheCurrentOrganisationsSchedulesKeepsTheOtherOrganisations()
        {
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn(data =>
                data.Seed["LockAccessSchedules"] = JsonNode.Parse(
                    "[{\"Id\":\"1101\",\"OrganizationId\":\"1\",\"ScheduleType\":0,\"Items\":[{\"StartTime\":\"07:00:00\",\"EndTime\":\"22:00:00\"}]}," +
                    "{\"Id\":\"1102\",\"OrganizationId\":\"2\",\"ScheduleType\":0,\"Items\":[{\"StartTime\":\"08:00:00\",\"EndTime\":\"20:00:00\"}]}]"));

            // The sync runs under the first login.
            await core.DigitalKeyManager.Cache.SyncLockAccessSchedules();
            // Logging in as a second user and loading its schedule gives 1102, so the earlier sync
            // must have left organisation 2's schedule in place.
            await core.Login("sara", "2468");
            await core.DigitalKeyManager.CurrentWorkspace.LoadLockAccessSchedule();

            // The ?. turns a missing schedule into a failed Equal instead of a
            // NullReferenceException.
            Assert.Equal("1102", core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules?.ObjectId);
        }

        [Fact]
        public async Task ExpiredAccessesAreSkippedBySyncAndRemovedByTheTimer()
        {
            // Lock 1002's key expires two seconds after the test starts, so it is still valid when
            // the start's sync runs.
            DateTime expiresAt = DateTime.UtcNow.AddSeconds(2);
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn(data =>
                data.Seed["LockKeys"].AsArray().Single(k => k["LockId"].ToString() == "1002")["AccessesExpiresAt"] = expiresAt.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            var model = core.DigitalKeyManager.Model;
            int accessesChanged = 0;
            // The handler counts AccessesChanged events and returns a completed task, so the
            // manager never waits on it.
            core.DigitalKeyManager.AccessesChanged += () => { accessesChanged++; return Task.CompletedTask; };
            // Lock 1003 has no accesses right after the start's sync.
            Assert.Empty(await model.GetAllAccessItemForLock("1003"));
            // Lock 1002's two accesses are still present before its key expires.
            Assert.Equal(2, (await model.GetAllAccessItemForLock("1002")).Count);

            // The delay ends 100 ms after expiry; for example, if 1.9 s remain when this line
            // runs, it waits 2.0 s.
            await Task.Delay(expiresAt - DateTime.UtcNow + TimeSpan.FromMilliseconds(100));
            // One manual tick replaces the real timer, so the outcome does not depend on the
            // timer's period.
            await core.DigitalKeyManager.TimerTicked();

            // Exactly one event means the tick raised AccessesChanged once for the expired
            // accesses, not once per access.
            Assert.Equal(1, accessesChanged);
            // Once 1002's key is gone, the nearest remaining key expiry is 2099-12-31.
            Assert.Equal(new DateTime(2099, 12, 31), await model.GetClosestLockKeyExpirationDateTime());
            // Lock 1001's three accesses are unaffected by the removal.
            Assert.Equal(3, (await model.GetAllAccessItemForLock("1001")).Count);
        }

        [Fact]
        public async Task AQueuedLockReportIsSentWithItsClientsByTheTimer()
        {
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();

            // With ImmediateSync false, the report is only queued, so the backend has nothing
            // until the timer ticks.
            await core.Run<CreateLockReportRequest, CreateReportResponse>(
                new CreateLockReportRequest(new ArrivedLockReport { LockId = "1002" }, new[] { "202", "204" }) { ImmediateSync = false });
            Assert.Empty(core.Backend.Data.ReportsOfType("ReportArrived"));

            await core.DigitalKeyManager.TimerTicked();

            // Assert.Single returns the one stored report and fails on zero or several.
            var stored = Assert.Single(core.Backend.Data.ReportsOfType("ReportArrived")).Body;
            Assert.Equal(new[] { "202", "204" }, stored["ClientIds"].AsArray().Select(c => c.ToString()));
            // The stored body carries ResourceId 101 and OrganizationId 1, which the request
            // itself never set.
            Assert.Equal(("1002", "101", "1"), (stored["LockId"].ToString(), stored["ResourceId"].ToString(), stored["OrganizationId"].ToString()));
        }

        [Fact]
        public async Task ClientsAmountOfDevicesViewCountsEachClientsDevices()
        {
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();

            // ToDictionary throws on a repeated ClientId, so this also checks that the view has
            // one row per client.
            var view = (await core.DigitalKeyManager.Model.GetClientsAmountOfDevicesView()).ToDictionary(v => v.ClientId);

            // The order is lock, location, keysafe, medic, bluetooth tag; client 201 counts one
            // lock, one keysafe and one tag.
            Assert.Equal((1, 0, 1, 0, 1), Counts(view["201"]));
            Assert.Equal((0, 1, 0, 0, 0), Counts(view["202"]));
            // Client 203 still appears, with all counts zero.
            Assert.Equal((0, 0, 0, 0, 0), Counts(view["203"]));
            Assert.Equal((0, 1, 0, 1, 0), Counts(view["204"]));
            Assert.Equal("EXT-204", view["204"].ClientExternalId);
        }

        /// <summary>
        /// Flattening the view to a tuple lets each client's five counts be checked in one
        /// assertion.
        /// </summary>
        private static (int, int, int, int, int) Counts(DalviDex.AssistedLiving.DigitalKey.Model.Views.ClientsAmountOfDevicesView v)
        {
            return (v.LockCount, v.LocationCount, v.KeysafeCount, v.MedicCount, v.BluetoothTagCount);
        }
    }
}
