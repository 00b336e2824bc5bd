/*
 * Tests of lock control against simulated Tyra locks, registered before each core starts. Each
 * test checks the lock's state and the operations it logged. A lock session queues its reports
 * without waiting, so a test awaits the matching Queued tasks before calling TimerTicked, which
 * sends the reports to the backend. Then the stored report bodies are checked.
 */
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDexPI.Tests.AssistedLiving;
using Stubs.Android.Devices;
using Xunit;

namespace DalviDexPI.Tests.DigitalKey
{
    [Collection(AssistedLivingCollection.Name)]
    public class LockControlTests
    {
        /// <summary>
        /// Sends a client-lock control request for the given lock, operation and client ids.
        /// </summary>
        private static Task<LockControlResponse> Control(DigitalKeyTestCore core, string lockId, LockControlRequestType type, params string[] clientIds)
        {
            return core.Run<ControlClientLockRequest, LockControlResponse>(new ControlClientLockRequest { LockId = lockId, Type = type, ClientIds = clientIds.ToList() });
        }

        [Fact]
        public async Task ASimulatedTyraLockIsUnlockedAndLockedAndTheReportsAreFiled()
        {
            // Register returns the simulated locks by serial number so the test can inspect and
            // alter them.
            var locks = SimulatedLockTransports.Register();
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();
            TyraLock tyra = locks["KE38000001"];
            // Queued subscribes when it is called, so it is set up before the control calls; an
            // insert made earlier would never complete it. It times out after 10 seconds.
            Task queued = Task.WhenAll(core.Queued<UnlockedLockReport>(), core.Queued<LockedLockReport>());

            LockControlResponse unlocked = await Control(core, "1001", LockControlRequestType.Unlock, "201");
            Assert.True(unlocked.LockEngineControlSuccessfull);
            Assert.False(tyra.IsLocked);

            LockControlResponse locked = await Control(core, "1001", LockControlRequestType.Lock, "201");
            Assert.True(locked.LockEngineControlSuccessfull);
            Assert.True(tyra.IsLocked);
            // Each control call is a full session of its own: login, the operation, then logout.
            Assert.Equal(new[] { TyraLockOperation.LoggedIn, TyraLockOperation.Unlocked, TyraLockOperation.LoggedOut, TyraLockOperation.LoggedIn, TyraLockOperation.Locked, TyraLockOperation.LoggedOut }, tyra.Operations);

            await queued;
            await core.DigitalKeyManager.TimerTicked();
            // The unlocked report carries the client ids passed to the control call.
            Assert.Equal(new[] { "201" }, Assert.Single(core.Backend.Data.ReportsOfType("ReportUnlocked")).Body["ClientIds"].AsArray().Select(c => c.ToString()));
            Assert.Single(core.Backend.Data.ReportsOfType("ReportLocked"));
        }

        [Fact]
        public async Task ALockOperationPutsTheClientOnTheLastVisitedList()
        {
            SimulatedLockTransports.Register();
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();

            await Control(core, "1001", LockControlRequestType.Unlock, "201");

            var latest = await core.Run<GetLastVisitedClientListRequest, GetClientConvenienceListResponse>(new GetLastVisitedClientListRequest());
            Assert.Equal("201", Assert.Single(latest.Clients).ObjectId);
        }

        [Fact]
        public async Task ALockThatKnowsNoneOfThePhonesAccessIndexesRefusesTheLoginAndTheFailureIsReported()
        {
            var locks = SimulatedLockTransports.Register();
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();
            TyraLock tyra = locks["KE38000001"];
            // Shifting every access index by 3 leaves the lock with none the phone holds, so the
            // login is refused.
            tyra.Accesses.ForEach(a => a.Index += 3);
            Task queued = core.Queued<CommunicationFailedLockReport>();

            DigitalKeyException refused = await Assert.ThrowsAsync<DigitalKeyException>(() => Control(core, "1001", LockControlRequestType.Unlock, "201"));

            // The refusal is BluetoothReadFailed with minor code 1, and no lock operation follows
            // it.
            Assert.Equal((DigitalKeyErrorCode.BluetoothReadFailed, 1), (refused.GetEnumErrorCode(), refused.MinorErrorCode));
            Assert.Equal(new[] { TyraLockOperation.LoginRefused }, tyra.Operations);
            Assert.True(tyra.IsLocked);
            await queued;
            await core.DigitalKeyManager.TimerTicked();
            var report = Assert.Single(core.Backend.Data.ReportsOfType("ReportCommunicationFailed")).Body;
            // The failure report repeats the same major and minor codes as integers.
            Assert.Equal(((int)DigitalKeyErrorCode.BluetoothReadFailed, 1), (report["ErrorCode"].GetValue<int>(), report["MinorErrorCode"].GetValue<int>()));
        }

        [Fact]
        public async Task AnOlderBlocklistInTheLockIsReplacedBeforeTheLogin()
        {
            var locks = SimulatedLockTransports.Register();
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();
            TyraLock tyra = locks["KE13000002"];
            Task queued = Task.WhenAll(core.Queued<LockBlacklistInstalledVersionLockReport>(), core.Queued<UnlockedLockReport>());

            // A location unlock on lock 1002 at location 401 for two clients.
            await core.Run<ControlLocationLockRequest, LockControlResponse>(
                new ControlLocationLockRequest { LockId = "1002", LocationId = "401", Type = LockControlRequestType.Unlock, ClientIds = { "202", "204" } });

            Assert.Equal(3u, tyra.BlocklistVersion);
            // The blocklist update happens before the login, and afterwards the lock holds version
            // 3.
            Assert.Equal(new[] { TyraLockOperation.BlocklistUpdated, TyraLockOperation.LoggedIn, TyraLockOperation.Unlocked }, tyra.Operations.Take(3));
            await queued;
            await core.DigitalKeyManager.TimerTicked();
            var report = Assert.Single(core.Backend.Data.ReportsOfType("BlacklistReportUpdated")).Body;
            // The report names blocklist 801 and the installed version 3.
            Assert.Equal(("801", 3), (report["BlacklistId"].ToString(), report["InstalledVersion"].GetValue<int>()));
            Assert.Equal("401", Assert.Single(core.Backend.Data.ReportsOfType("ReportUnlocked")).Body["LocationId"].ToString());
        }

        [Fact]
        public async Task AMotorFailureStillEndsTheUnlockWithItsFailureReport()
        {
            var locks = SimulatedLockTransports.Register();
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();
            TyraLock tyra = locks["KE38000001"];
            // With a motor failure the unlock runs but the engine fails, and the lock stays
            // locked.
            tyra.MotorFailure = true;
            Task queued = core.Queued<CommunicationFailedLockReport>();

            // The failure comes back as LockEngineControlSuccessfull false, not as an exception.
            LockControlResponse response = await Control(core, "1001", LockControlRequestType.Unlock, "201");

            Assert.False(response.LockEngineControlSuccessfull);
            Assert.True(tyra.IsLocked);
            Assert.Contains(TyraLockOperation.EngineFailed, tyra.Operations);
            await queued;
            await core.DigitalKeyManager.TimerTicked();
            Assert.Empty(core.Backend.Data.ReportsOfType("ReportUnlocked"));
            // No unlocked report is filed, only a communication-failure report with error code 72.
            Assert.Equal(72, Assert.Single(core.Backend.Data.ReportsOfType("ReportCommunicationFailed")).Body["ErrorCode"].GetValue<int>());
        }

        [Fact]
        public async Task ApplyingFirmwareOnALockWithoutB3fotaFailsAtOnce()
        {
            SimulatedLockTransports.Register();
            using DigitalKeyTestCore core = await DigitalKeyTestCore.StartLoggedIn();

            // Lock 1002 has no B3fota support, so the apply request is expected to fail without a
            // long wait.
            Task<B3FotaResponse> apply = core.Run<LockB3fotaApplyRequest, B3FotaResponse>(new LockB3fotaApplyRequest { LockId = "1002", ClientIds = new() { "202" } });

            // WhenAny against a 20-second delay checks that the request finished first; the next
            // line checks that it faulted with a DigitalKeyException.
            Assert.Same(apply, await Task.WhenAny(apply, Task.Delay(20000)));
            await Assert.ThrowsAsync<DigitalKeyException>(() => apply);
        }
    }
}
