/*
 * Tests of the Communication manager on a core that is registered, has a synchronised cache and
 * has "anna" logged in. Requests go through core.Run. Results are read from the manager, from the
 * responses and from the backend's CommunicationData, which a test edits under
 * core.Backend.Data.Lock to stage changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Request;
using DalviDex.AssistedLiving.Communication.Request.Push;
using DalviDex.AssistedLiving.Communication.Response;
using DalviDexPI.Tests.AssistedLiving;
using SharedCore.Notifications.Response;
using Stubs.Server.Routes;
using Xunit;

namespace DalviDexPI.Tests.Communication
{
    [Collection(AssistedLivingCollection.Name)]
    public class CommunicationTests
    {
        /// <summary>
        /// RefreshFromBackend false reads only what is already stored on the phone, while
        /// RefreshAll chooses between a full refresh and a refresh of changes only.
        /// </summary>
        private static Task<RefreshAdministrationMessagesResponse> RefreshMessages(CommunicationTestCore core, bool refreshAll, bool fromBackend = true)
        {
            return core.Run<RefreshAdministrationMessagesRequest, RefreshAdministrationMessagesResponse>(
                new RefreshAdministrationMessagesRequest { RefreshAll = refreshAll, RefreshFromBackend = fromBackend });
        }

        [Fact]
        public async Task RefreshingOnlineColleaguesFillsTheListsAndRespectsTheMinimumInterval()
        {
            using CommunicationTestCore core = await CommunicationTestCore.StartLoggedIn();
            var manager = core.CommunicationManager;
            int refreshed = 0;
            // The handler counts ResourceOnlineStatusRefreshed events; one refresh raises exactly
            // one.
            manager.ResourceOnlineStatusRefreshed += (sender, e) => refreshed++;
            Assert.True(manager.Authorization.Permissions.EnableConversations);

            await core.Run<RefreshOnlineResourcesRequest, RefreshOnlineResourcesResponse>(new RefreshOnlineResourcesRequest());

            Assert.Equal(new[] { "Anna Lind", "Erik Berg" }, manager.OnlineResources.Select(s => s.Resource.Fullname));
            Assert.Equal("Test phone", Assert.Single(manager.OnlineResources[0].OnlineDevice).Name);
            OnlineDevice eriksPhone = Assert.Single(manager.OnlineResources[1].OnlineDevice);
            // A device reports every app type in use on it, here both HomeCare and SeniorLiving
            // for Erik's phone.
            Assert.Equal(new[] { AppType.HomeCare, AppType.SeniorLiving }, eriksPhone.AppInUses);
            Assert.Equal("Sara Ek", Assert.Single(manager.OfflineResources).Resource.Fullname);
            Assert.Equal(1, refreshed);

            lock (core.Backend.Data.Lock)
            {
                // The backend's online list is emptied so the next refreshes show whether they
                // actually reached the backend.
                CommunicationData.Of(core.Backend.Data).OnlineResources.Clear();
            }
            // The last refresh was moments ago, which is inside the one-hour minimum, so this
            // request is skipped and the two online resources remain.
            await core.Run<RefreshOnlineResourcesRequest, RefreshOnlineResourcesResponse>(
                new RefreshOnlineResourcesRequest { MinTimeSinceLastRefreshRequest = TimeSpan.FromHours(1) });
            Assert.Equal(2, manager.OnlineResources.Count);

            // Without a minimum interval the refresh runs. Anna Lind stays online even though the
            // backend list is empty, and Erik Berg joins Sara Ek offline.
            await core.Run<RefreshOnlineResourcesRequest, RefreshOnlineResourcesResponse>(new RefreshOnlineResourcesRequest());
            Assert.Equal("Anna Lind", Assert.Single(manager.OnlineResources).Resource.Fullname);
            Assert.Equal(new[] { "Erik Berg", "Sara Ek" }, manager.OfflineResources.Select(s => s.Resource.Fullname));
        }

        [Fact]
        public async Task AdministrationMessagesAreStoredPerReceiverAndAReadMarkReachesTheBackend()
        {
            using CommunicationTestCore core = await CommunicationTestCore.StartLoggedIn();
            // This is a live reference to the backend's message list; it is changed further down
            // under the data lock.
            var backendMessages = CommunicationData.Of(core.Backend.Data).ResourceMessages;

            RefreshAdministrationMessagesResponse all = await RefreshMessages(core, refreshAll: true);

            // M3 has expired and M4 is for another resource; newest first.
            Assert.Equal(new[] { "M2", "M1" }, all.AdministrationMessages.Select(m => m.ObjectId));
            // M2 is already read by the logged-in resource and M1 is not.
            Assert.Equal(new[] { true, false }, all.AdministrationMessages.Select(m => m.IsReadByLoggedInResource));
            Assert.Equal("Home Care North", all.AdministrationMessages[1].OrganizationName);

            await core.Run<ReportAdministrationMessageReadByRequest, ReportAdministrationMessageReadByResponse>(
                new ReportAdministrationMessageReadByRequest { MessageId = "M1" });

            // Marking M1 as read adds resource 101 to its ReadBy list on the backend.
            Assert.Contains(backendMessages.Single(m => m.Id == "M1").ReadBy, r => r.ResourceId == "101");
            // The read mark is also stored on the phone, so a local refresh shows every message as
            // read.
            Assert.All((await RefreshMessages(core, refreshAll: false, fromBackend: false)).AdministrationMessages, m => Assert.True(m.IsReadByLoggedInResource));

            // A push of a new message fetches only what changed since the last fetch.
            lock (core.Backend.Data.Lock)
            {
                // LastChangedAt is set one minute ahead, so it falls after the last fetch and the
                // changes-only fetch picks it up.
                backendMessages.Add(new ResourceMessageSeed
                {
                    Id = "M5", OrganizationId = "1", Message = "Road works", WrittenAt = "2024-05-05T08:00:00.000Z", ValidTo = "2099-12-31T00:00:00.000Z",
                    LastChangedAt = DateTime.UtcNow.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    Receivers = { new Stubs.Server.Data.ReadBySeed { ResourceId = "101" } },
                });
            }
            // The push payload names only the message and its receiver; handling it fetches what
            // changed since the last fetch.
            await core.Run<AdministrationMessageCreatedPushRequest, IncomingPushResponse>(
                new AdministrationMessageCreatedPushRequest { Message = "{\"ResourceMessageId\":\"M5\",\"ResourceId\":101}" });

            RefreshAdministrationMessagesResponse stored = await RefreshMessages(core, refreshAll: false, fromBackend: false);
            Assert.Equal(new[] { "M5", "M2", "M1" }, stored.AdministrationMessages.Select(m => m.ObjectId));
            // The new message comes first and is unread for the logged-in resource.
            Assert.False(stored.AdministrationMessages[0].IsReadByLoggedInResource);

            // Clearing all cached data also removes the stored administration messages.
            await core.AssistedLivingManager.Cache.ClearAllData();
            Assert.Empty((await RefreshMessages(core, refreshAll: false, fromBackend: false)).AdministrationMessages);
        }
    }
}
