/*
 * Runs the time and attendance manager against the test backend. Each test starts a logged-in
 * TimeAndAttendanceTestCore and stores an ongoing workshift, which is reloaded into the current
 * workspace. It then drives requests through core.Run and calls TimerTicked to have pending
 * changes reported. Results are checked in the local model and in a snapshot of the backend's
 * workshift JSON. The tests belong to the AssistedLiving collection, so xUnit runs them one after
 * another with its other tests.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Request.Push;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;
using SharedCore.Notifications.Response;
using DalviDexPI.Tests.AssistedLiving;
using DalviDexPI.Tests.DigitalKey;
using SharedCore.Time;
using Stubs.Android.Devices;
using Stubs.Server.Routes;
using Xunit;

namespace DalviDexPI.Tests.TimeAndAttendance
{
    [Collection(AssistedLivingCollection.Name)]
    public class TimeAndAttendanceTests
    {
        /// <summary>
        /// Builds an ongoing workshift for resource 101 in organisation 1, stores it and reloads
        /// the workspace's ongoing workshift so later requests run inside it. plannedId stays empty
        /// unless a test links a planned workshift.
        /// </summary>
        private static async Task<PerformedWorkshift> StartWorkshift(TimeAndAttendanceTestCore core, string id, DateTime startTime, string plannedId = "")
        {
            var workshift = new PerformedWorkshift
            {
                ObjectId = id,
                State = WorkshiftState.Ongoing,
                ResourceId = "101",
                OrganizationId = "1",
                PlannedId = plannedId,
                StartTime = startTime,
            };
            await core.TimeAndAttendance.Model.StoreWorkshift(workshift);
            await core.TimeAndAttendance.CurrentWorkspace.LoadOngoingWorkshift();
            return workshift;
        }

        /// <summary>
        /// Deep-copies the backend's workshift with this id, or returns null if there is none. The
        /// copy is made under the data lock, so assertions read a fixed snapshot while the app may
        /// still write in the background.
        /// </summary>
        private static JsonObject BackendWorkshift(TimeAndAttendanceTestCore core, string id)
        {
            lock (core.Backend.Data.Lock)
            {
                return TimeAndAttendanceRoutes.Workshifts(core.Backend.Data)[id]?.DeepClone().AsObject();
            }
        }

        /// <summary>Waits up to five seconds for what the app sends in the background.</summary>
        private static async Task Eventually(Func<bool> condition)
        {
            // Polls every 100 ms, at most 50 times, and stops as soon as the condition holds; it
            // never fails by itself, so the assertion after it does the checking.
            for (int i = 0; i < 50 && !condition(); i++)
            {
                await Task.Delay(100);
            }
        }

        [Fact]
        public async Task AVisitStartedAndEndedOnAnNfcTagIsReportedWithTheWorkshift()
        {
            using TimeAndAttendanceTestCore core = await TimeAndAttendanceTestCore.StartLoggedIn();
            // A new id each run keeps the backend from already knowing the workshift, which would
            // mark it conflicting.
            string workshiftId = Guid.NewGuid().ToString("N");
            await StartWorkshift(core, workshiftId, TimeManager.GetTimeUTC().AddHours(-1));

            StartActivityResponse started = await core.Run<StartClientActivityRequest, StartActivityResponse>(
                new StartClientActivityRequest { ClientId = "201", RecieptType = RenritoObjectType.NFC, RecieptIdentifier = "NFC-201" });
            var visit = (await core.TimeAndAttendance.Model.GetPerformedClientActivitiesByWorkshiftId(workshiftId)).Single();
            // The tick sends the pending start to the backend; the checks below need it there and
            // in the state OngoingReported.
            await core.TimeAndAttendance.TimerTicked();

            Assert.Equal(ActivityState.Ongoing, started.NewActivityState);
            // The backend keeps a workshift's client activities keyed by the activity's ObjectId.
            Assert.Equal("201", Text(BackendWorkshift(core, workshiftId)["ClientActivities"][visit.ObjectId], "ClientId"));
            Assert.Equal(ActivityState.OngoingReported, (await core.TimeAndAttendance.Model.GetPerformedClientActivityById(visit.ObjectId)).CurrentState);

            await core.Run<EndClientActivityRequest, EndActivityResponse>(
                new EndClientActivityRequest { ClientActivityId = visit.ObjectId, RecieptType = RenritoObjectType.NFC, RecieptIdentifier = "NFC-201" });
            // A second tick reports the end, after which the backend record carries the tag and an
            // end time.
            await core.TimeAndAttendance.TimerTicked();

            var reported = BackendWorkshift(core, workshiftId)["ClientActivities"][visit.ObjectId];
            Assert.Equal("NFC-201", Text(reported, "NFCTag"));
            Assert.False(string.IsNullOrEmpty(Text(reported, "EndTime")));
            Assert.Equal(ActivityState.EndedReported, (await core.TimeAndAttendance.Model.GetPerformedClientActivityById(visit.ObjectId)).CurrentState);
            // The NFC tag reports arrive in the background, so wait until both exist; they come in
            // start-then-end order.
            await Eventually(() => core.Backend.Data.Reports.Count(r => r.Type.StartsWith("NFCTag")) == 2);
            Assert.Equal(new[] { "NFCTagReportArrived", "NFCTagReportWent" },
                core.Backend.Data.Reports.Where(r => r.Type.StartsWith("NFCTag")).Select(r => r.Type));
        }

        [Fact]
        public async Task AVisitStartedOnUnlockingAndEndedOnLockingTheClientsLockIsReportedWithTheWorkshift()
        {
            // The simulated locks are registered before the core starts; the test keeps one to
            // read its lock state after each request.
            TyraLock tyra = SimulatedLockTransports.Register()["KE38000001"];
            using TimeAndAttendanceTestCore core = await TimeAndAttendanceTestCore.StartLoggedIn();
            await core.AssistedLivingManager.Cache.SynchronizeCache();
            string workshiftId = Guid.NewGuid().ToString("N");
            await StartWorkshift(core, workshiftId, TimeManager.GetTimeUTC().AddHours(-1));

            StartActivityResponse started = await core.Run<StartClientActivityRequest, StartActivityResponse>(new StartClientActivityRequest
                { ClientId = "201", RecieptType = RenritoObjectType.Lock, RecieptIdentifier = "1001", LockControlType = LockControlRequestType.Unlock });
            var visit = (await core.TimeAndAttendance.Model.GetPerformedClientActivitiesByWorkshiftId(workshiftId)).Single();
            await core.TimeAndAttendance.TimerTicked();

            Assert.True(started.LockControlResponse.LockEngineControlSuccessfull);
            // Unlocking as the visit starts leaves the simulated lock open.
            Assert.False(tyra.IsLocked);
            var reported = BackendWorkshift(core, workshiftId)["ClientActivities"][visit.ObjectId];
            // The empty EndTime shows the visit was reported before it ended.
            Assert.Equal(("201", "1001", ""), (Text(reported, "ClientId"), Text(reported, "LockId"), Text(reported, "EndTime")));

            EndActivityResponse ended = await core.Run<EndClientActivityRequest, EndActivityResponse>(new EndClientActivityRequest
                { ClientActivityId = visit.ObjectId, RecieptType = RenritoObjectType.Lock, RecieptIdentifier = "1001", LockControlType = LockControlRequestType.Lock });
            await core.TimeAndAttendance.TimerTicked();

            Assert.True(ended.LockControlResponse.LockEngineControlSuccessfull);
            Assert.True(tyra.IsLocked);
            reported = BackendWorkshift(core, workshiftId)["ClientActivities"][visit.ObjectId];
            Assert.Equal("1001", Text(reported, "LockId"));
            Assert.False(string.IsNullOrEmpty(Text(reported, "EndTime")));
            Assert.Equal(ActivityState.EndedReported, (await core.TimeAndAttendance.Model.GetPerformedClientActivityById(visit.ObjectId)).CurrentState);
        }

        [Fact]
        public async Task AWorkshiftTheBackendAlreadyHasIsMarkedConflicting()
        {
            using TimeAndAttendanceTestCore core = await TimeAndAttendanceTestCore.StartLoggedIn();
            // The backend seed already holds a workshift with this id.
            const string knownWorkshiftId = "0f8fad5bd9cb469fa16570867728950e";
            await StartWorkshift(core, knownWorkshiftId, TimeManager.GetTimeUTC().AddHours(-1));

            // One tick reports the start; since the backend knows the id, the local workshift ends
            // up Conflict yet still marked StartReported.
            await core.TimeAndAttendance.TimerTicked();

            PerformedWorkshift stored = await core.TimeAndAttendance.Model.GetWorkshiftById(knownWorkshiftId);
            Assert.Equal(WorkshiftState.Conflict, stored.State);
            Assert.True(stored.StartReported);
            // The backend's start time is left as it was, not replaced by the local start of an
            // hour ago.
            Assert.Equal("2030-01-01T07:00:00.000Z", Text(BackendWorkshift(core, knownWorkshiftId), "StartTime"));
        }

        [Fact]
        public async Task AnOngoingWorkshiftIsLoadedOnlyWithin48HoursOfItsStart()
        {
            using TimeAndAttendanceTestCore core = await TimeAndAttendanceTestCore.StartLoggedIn();
            var workspace = core.TimeAndAttendance.CurrentWorkspace;

            // Started 49 hours ago, it is stored, but the reload does not make it active.
            var workshift = await StartWorkshift(core, Guid.NewGuid().ToString("N"), TimeManager.GetTimeUTC().AddHours(-49));
            Assert.Null(workspace.ActiveWorkshift);

            // Moved to 47 hours ago, stored and reloaded, it becomes active, so the cutoff lies
            // between the two.
            workshift.StartTime = TimeManager.GetTimeUTC().AddHours(-47);
            await core.TimeAndAttendance.Model.StoreWorkshift(workshift);
            await workspace.LoadOngoingWorkshift();
            Assert.Equal(workshift.ObjectId, workspace.ActiveWorkshift?.ObjectId);
        }

        [Fact]
        public async Task AChangeOfTheActivePlannedWorkshiftShowsOneNotificationUntilTheNextSync()
        {
            using TimeAndAttendanceTestCore core = await TimeAndAttendanceTestCore.StartLoggedIn();
            const string plannedWorkshiftId = "7c9e6679-7425-40de-944b-e07fc1f90ae7";
            await StartWorkshift(core, Guid.NewGuid().ToString("N"), TimeManager.GetTimeUTC().AddHours(-1), plannedWorkshiftId);
            int dialogs = 0;
            // Counts how often the workspace raises PendingPlannedWorkshiftAvailable.
            core.TimeAndAttendance.CurrentWorkspace.PendingPlannedWorkshiftAvailable += (sender, e) => dialogs++;

            // Two pushes for the active planned workshift and one for an unrelated id; the asserts
            // below show they yield one notification, one event and one pending change.
            foreach (string id in new[] { plannedWorkshiftId, plannedWorkshiftId, Guid.NewGuid().ToString() })
            {
                await core.Run<PlannedWorkshiftUpdatedPushRequest, IncomingPushResponse>(
                    new PlannedWorkshiftUpdatedPushRequest { Message = $"{{\"PlannedWorkshiftId\":\"{id}\"}}" });
            }

            Assert.Single(core.Notifications.Shown);
            Assert.Equal(1, dialogs);
            Assert.Single(core.TimeAndAttendance.CurrentWorkspace.PendingPlannedWorkshiftChanges);

            // Syncing clears the pending change and removes the notification, which the recorder
            // only does through RemoveNotification, and loads the planned workshift's activities
            // from the backend.
            await core.TimeAndAttendance.Cache.SyncPlannedWorkshifts();

            Assert.Empty(core.Notifications.Shown);
            Assert.Empty(core.TimeAndAttendance.CurrentWorkspace.PendingPlannedWorkshiftChanges);
            Assert.Equal("Morning visit", (await core.TimeAndAttendance.Model.GetPlannedClientActivitiesByPlannedWorkshiftId(plannedWorkshiftId)).Single().Name);
        }

        private static string Text(JsonNode node, string property)
        {
            // A missing node, a missing property and a null value all read as an empty string, so
            // tests compare them alike.
            return node?[property]?.ToString() ?? string.Empty;
        }
    }
}
