/*
 * Tests load, save, reset and sign timesheets through the PersonalAssistance manager of a
 * logged-in test core, then compare the manager's status lists with the backend's stored copies.
 * StartLoaded logs a user in and loads their timesheets; the permission test skips the load so it
 * can make the refused call itself. Stored reads one backend timesheet under the backend data lock
 * and returns a deep copy, so assertions work on a snapshot instead of the live data. The
 * constants are ids of seeded timesheets, named for the state each one starts in.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.PersonalAssistance.Model;
using DalviDex.AssistedLiving.PersonalAssistance.Request;
using DalviDex.AssistedLiving.PersonalAssistance.Response;
using DalviDexPI.Tests.AssistedLiving;
using SharedCore.Exceptions;
using Stubs.Server.Routes;
using Xunit;

namespace DalviDexPI.Tests.PersonalAssistance
{
    /// <summary>
    /// The collection keeps these tests serial over the shared AssistedLiving services.
    /// </summary>
    [Collection(AssistedLivingCollection.Name)]
    public class PersonalAssistanceTests
    {
        private const string REJECTED = "6a0c3f52-1d7e-4c1b-9b7a-2f0e8d1c4a01";
        private const string UNSIGNED = "6a0c3f52-1d7e-4c1b-9b7a-2f0e8d1c4a02";
        private const string ERIKS_UNSIGNED = "6a0c3f52-1d7e-4c1b-9b7a-2f0e8d1c4a05";

        /// <summary>
        /// Log-in and the server load run in this order, so every test starts with the user's lists
        /// already filled.
        /// </summary>
        private static async Task<PersonalAssistanceTestCore> StartLoaded(string username, string password)
        {
            PersonalAssistanceTestCore core = await PersonalAssistanceTestCore.StartLoggedIn(username, password);
            await core.PersonalAssistanceManager.TimesheetManager.LoadTimesheets(core.PersonalAssistanceManager.Authorization);
            return core;
        }

        /// <summary>The backend's copy of a timesheet of this resource, client and month.</summary>
        private static JsonNode Stored(PersonalAssistanceTestCore core, string resourceId, string clientId, int year, int month)
        {
            // The backend serves requests on other threads, so its data is read under its lock;
            // DeepClone detaches the result from the live store.
            lock (core.Backend.Data.Lock)
            {
                // Single throws unless exactly one stored timesheet matches resource, client, year
                // and month.
                return PersonalAssistanceRoutes.Timesheets(core.Backend.Data).Single(t => t["ResourceId"].ToString() == resourceId
                    && t["ClientId"].ToString() == clientId && (int)t["Year"] == year && (int)t["Month"] == month).DeepClone();
            }
        }

        /// <summary>
        /// One seeded user has a timesheet in each list, and each list holds exactly one.
        /// </summary>
        [Fact]
        public async Task LoadingSplitsTheUsersTodoAndDoneTimesheetsByStatus()
        {
            using PersonalAssistanceTestCore core = await StartLoaded("anna", "1234");
            var timesheets = core.PersonalAssistanceManager.TimesheetManager;

            Assert.True(timesheets.HasLoadedFromServer);
            Assert.Equal(("201", 2025, 3), timesheets.AwaitingTimesheets.Select(t => (t.ClientId, t.Year, t.Month)).Single());
            Assert.Equal(("202", 2025, 3), timesheets.PendingTimesheets.Select(t => (t.ClientId, t.Year, t.Month)).Single());
            Assert.Equal(REJECTED, timesheets.RejectedTimesheets.Single().ObjectId);
            Timesheet unsigned = timesheets.UnsignedTimesheets.Single();
            Assert.Equal(UNSIGNED, unsigned.ObjectId);
            Assert.True(unsigned.UnapprovedClientActivities);
            Assert.Equal(TimesheetStatus.Signed, timesheets.SignedTimesheets.Single().Status);
            Assert.Equal((2024, 12), timesheets.CosignedTimesheets.Select(t => (t.Year, t.Month)).Single());
            // GetTimesheetById returns the same instance held in the list, not a copy.
            Assert.Same(unsigned, timesheets.GetTimesheetById(UNSIGNED));
            // A timesheet of another resource is not among this user's, so the lookup gives null.
            Assert.Null(timesheets.GetTimesheetById(ERIKS_UNSIGNED));
        }

        /// <summary>
        /// This user logs in without the timesheets permission, so the load is refused.
        /// </summary>
        [Fact]
        public async Task LoadingNeedsTheTimesheetsPermission()
        {
            using PersonalAssistanceTestCore core = await PersonalAssistanceTestCore.StartLoggedIn("sara", "2468");

            SharedCoreException refused = await Assert.ThrowsAsync<SharedCoreException>(() =>
                core.PersonalAssistanceManager.TimesheetManager.LoadTimesheets(core.PersonalAssistanceManager.Authorization));

            Assert.Equal(SharedCoreErrorCode.IsUnable_ERROR, refused.GetEnumErrorCode());
            // A refused load leaves the manager marked as not loaded from the server.
            Assert.False(core.PersonalAssistanceManager.TimesheetManager.HasLoadedFromServer);
        }

        [Fact]
        public async Task SavingEditsStartedTimesheetsAndCreatesNotStartedOnes()
        {
            using PersonalAssistanceTestCore core = await StartLoaded("anna", "1234");
            var timesheets = core.PersonalAssistanceManager.TimesheetManager;
            var authorization = core.AssistedLivingManager.Authorization;

            // The rejected timesheet already exists on the server, so saving it is an edit.
            Timesheet rejected = timesheets.GetTimesheetById(REJECTED);
            rejected.AssistanceTimes.Add(new AssistanceTime());
            await timesheets.Savetimesheet(rejected, authorization);
            Timesheet awaiting = timesheets.AwaitingTimesheets.Single();
            // The awaiting one has no server copy yet, so saving it creates one with the id the
            // client assigned.
            await timesheets.Savetimesheet(awaiting, authorization);

            Assert.Empty(timesheets.RejectedTimesheets);
            Assert.Empty(timesheets.AwaitingTimesheets);
            // Both saved timesheets move to Unsigned and are appended after the one already there,
            // in save order.
            Assert.Equal(new[] { UNSIGNED, REJECTED, awaiting.ObjectId }, timesheets.UnsignedTimesheets.Select(t => t.ObjectId));
            JsonNode edited = Stored(core, "101", "201", 2025, 2);
            Assert.Equal("Unsigned", edited["Status"].ToString());
            // The lists carry no items, so the edit sent the one item added.
            Assert.Single(edited["AssistanceTimesheetItems"].AsArray());
            JsonNode created = Stored(core, "101", "201", 2025, 3);
            // Both sides are parsed as Guids, so formatting and letter case of the id strings do
            // not matter.
            Assert.Equal(Guid.Parse(awaiting.ObjectId), Guid.Parse(created["Id"].ToString()));
            Assert.Equal("Unsigned", created["Status"].ToString());

            // A month that has been started cannot be created again; the server says why.
            var again = new Timesheet { Status = TimesheetStatus.Awaiting, ClientId = "202", Year = 2025, Month = 2 };
            // The server's refusal surfaces as InvalidServerResponse, carrying the server's reason
            // in the message.
            AssistedLivingException refused = await Assert.ThrowsAsync<AssistedLivingException>(() => timesheets.Savetimesheet(again, authorization));
            Assert.Equal(AssistedLivingErrorCode.InvalidServerResponse, refused.GetEnumErrorCode());
            Assert.Contains("already been started", refused.Message);
        }

        [Fact]
        public async Task ResettingDeletesTheTimesheetAndReturnsTheNotStartedOne()
        {
            using PersonalAssistanceTestCore core = await StartLoaded("anna", "1234");
            var timesheets = core.PersonalAssistanceManager.TimesheetManager;

            // Resetting returns a fresh Awaiting timesheet for the same client and month, with an
            // empty object id.
            Timesheet fresh = await timesheets.ResetTimesheet(timesheets.GetTimesheetById(UNSIGNED), core.PersonalAssistanceManager.Authorization);

            Assert.Equal((TimesheetStatus.Awaiting, "202", 2025, 2, ""), (fresh.Status, fresh.ClientId, fresh.Year, fresh.Month, fresh.ObjectId));
            Assert.Empty(timesheets.UnsignedTimesheets);
            // The backend copy for that month now reads Awaiting.
            Assert.Equal("Awaiting", Stored(core, "101", "202", 2025, 2)["Status"].ToString());
        }

        [Fact]
        public async Task BasicSigningIsAcceptedForAnUnsignedTimesheetAndRefusedOtherwise()
        {
            using PersonalAssistanceTestCore core = await StartLoaded("anna", "1234");
            var timesheets = core.PersonalAssistanceManager.TimesheetManager;

            // Run sends the request through the core's pipeline and returns its typed response.
            SignTimesheetResponse signed = await core.Run<SignTimesheetRequest, SignTimesheetResponse>(new SignTimesheetRequest { TimesheetId = UNSIGNED });

            Assert.True(signed.Success);
            Assert.Empty(timesheets.UnsignedTimesheets);
            Assert.Contains(timesheets.SignedTimesheets, t => t.ObjectId == UNSIGNED && t.Status == TimesheetStatus.Signed);
            Assert.Equal("Signed", Stored(core, "101", "202", 2025, 2)["Status"].ToString());

            // Signing anything but an Unsigned timesheet is refused; the checks below show neither
            // the local list nor the backend changed.
            AssistedLivingException refused = await Assert.ThrowsAsync<AssistedLivingException>(() =>
                core.Run<SignTimesheetRequest, SignTimesheetResponse>(new SignTimesheetRequest { TimesheetId = REJECTED }));
            Assert.Contains("Only an unsigned timesheet can be signed", refused.Message);
            Assert.Equal(TimesheetStatus.Rejected, timesheets.RejectedTimesheets.Single().Status);
            Assert.Equal("Rejected", Stored(core, "101", "201", 2025, 2)["Status"].ToString());
        }

        [Fact]
        public async Task MobileBankIdSigningPollsUntilThePersonSignsInTheIdentityApp()
        {
            using PersonalAssistanceTestCore core = await StartLoaded("erik", "5678");
            var timesheets = core.PersonalAssistanceManager.TimesheetManager;

            // Signing is started without awaiting, because it keeps polling until the person
            // signs.
            Task<SignTimesheetResponse> signing = core.Run<SignTimesheetRequest, SignTimesheetResponse>(new SignTimesheetRequest { TimesheetId = ERIKS_UNSIGNED });
            using (var person = new HttpClient())
            {
                // The person answers once the signing order has reached the identity service.
                DateTime giveUp = DateTime.UtcNow.AddSeconds(20);
                // Each round posts the person's signature to the backend; this fails until the
                // signing order exists, so it repeats every 100 ms for at most 20 s.
                while (!(await person.PostAsync(core.Backend.Url + "/BankID/197505052345/Sign", null)).IsSuccessStatusCode && DateTime.UtcNow < giveUp)
                {
                    await Task.Delay(100);
                }
            }
            // Once the signature is in, the polling signing request completes.
            SignTimesheetResponse response = await signing;

            Assert.True(response.Success);
            Timesheet signed = timesheets.SignedTimesheets.Single();
            // After signing the timesheet no longer reports unapproved client activities, here and
            // on the backend.
            Assert.Equal((ERIKS_UNSIGNED, false), (signed.ObjectId, signed.UnapprovedClientActivities));
            JsonNode stored = Stored(core, "102", "201", 2025, 2);
            Assert.Equal(("Signed", false), (stored["Status"].ToString(), (bool)stored["UnapprovedClientActivities"]));
        }
    }
}
