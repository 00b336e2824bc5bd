/*
 * Drives the app in the shared HeadApp fixture the way the partner app and the phone would. Most
 * tests send partner broadcasts through Ask or Partner.Send and check the intResult codes of the
 * replies. Others tap the headless screen, answer headless dialogs, push intents to services or
 * hold NFC tags through the phone stub. All classes share one app process, so registration and
 * login carry over between tests; tests call Registered or LoggedIn, which do the work only once,
 * instead of relying on test order.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDexPI.Tests.UI;
using DalviDexPIAndroid;
using DalviDexPIUI;
using Plugin.CurrentActivity;
using Rg.Plugins.Popup.Services;
using SharedCore.Device;
using SharedCore.Request;
using SharedCore.Response;
using Stubs.Android;
using Stubs.Android.Devices;
using Stubs.Host;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DalviDexPI.Tests.Head
{
    /// <summary>
    /// The partner app's broadcasts through DalsaTraIntegrationBroadcastReceiver, each answered
    /// with its reply broadcast.
    /// </summary>
    [Collection(HeadCollection.Name)]
    public class IntegrationServiceTests
    {
        /// <summary>
        /// xUnit injects the single HeadApp of the collection, so every class here sees the same
        /// app and backend.
        /// </summary>
        private readonly HeadApp app;

        public IntegrationServiceTests(HeadApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task StartServiceRunsTheIntegrationServiceForThePartner()
        {
            Intent reply = await app.Ask("START_SERVICE", ("strPartnerPackageName", Partner.PackageName));

            Assert.Equal(0, reply.GetIntExtra("intResult", -1));
            Assert.True(MainActivity.DalsaTraIntegrationApi.IsServiceBound);
            // The partner's package name is expected in secure storage under PartnerPackageName
            // after START_SERVICE.
            Assert.Equal(Partner.PackageName, await SharedEssentials.GetSecureStorage.GetAsync("PartnerPackageName"));
        }

        [Fact]
        public async Task StopServiceEndsTheAppsProcessBeforeItAnswers()
        {
            // The service is started first so that there is a bound service to stop.
            await app.Ask("START_SERVICE", ("strPartnerPackageName", Partner.PackageName));

            // Send is used instead of Ask, because no reply is expected.
            Partner.Send("STOP_SERVICE");

            int status = -1;
            // TryDequeue runs inside the polled condition and leaves the exit code in status.
            await Wait.Until(() => app.Exits.TryDequeue(out status), 10000);
            Assert.Equal(0, status);
            Assert.False(MainActivity.DalsaTraIntegrationApi.IsServiceBound);
            // The pause gives a late reply time to arrive before its absence is checked.
            await Task.Delay(500);
            Assert.False(app.HasReply("se.renrito.broadcast.partner.RSP_STOP_SERVICE"));
        }

        [Fact]
        public async Task FocusBringsTheAppToTheFront()
        {
            Intent reply = await app.Ask("FOCUS");

            Assert.Equal(0, reply.GetIntExtra("intResult", -1));
            // FOCUS must leave MainActivity as the current activity.
            Assert.IsType<MainActivity>(CrossCurrentActivity.Current.Activity);
        }

        [Fact]
        public async Task TheAppGoingBehindSleepsAndResumesWhenFocused()
        {
            MainActivity.MoveToBack();
            // Going to the back has to put both the UI and the core to sleep, and FOCUS has to
            // wake both.
            await Wait.Until(() => PIUI.Current.IsSleeping && MainActivity.RenritoCore.IsInSleep);

            await app.Ask("FOCUS");
            await Wait.Until(() => !PIUI.Current.IsSleeping && !MainActivity.RenritoCore.IsInSleep);
        }

        [Fact]
        public async Task CheckUpdateAndUpdateAreNoLongerOffered()
        {
            // Registration supplies the token that UPDATE needs.
            string token = await app.Registered();

            // Both CHK_UPDATE and UPDATE answer 10, and UPDATE also gives the cancellation text.
            Assert.Equal(10, (await app.Ask("CHK_UPDATE")).GetIntExtra("intResult", -1));
            Intent update = await app.Ask("UPDATE", ("strTokenId", token));
            Assert.Equal(10, update.GetIntExtra("intResult", -1));
            Assert.Equal("Update cancelled by system", update.GetStringExtra("strResult"));
        }
    }

    [Collection(HeadCollection.Name)]
    public class PartnerRegistrationTests
    {
        private readonly HeadApp app;

        public PartnerRegistrationTests(HeadApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task RegisterWithALicenceKeyIsRefusedByTheLicenceServer()
        {
            // Snapshotting the pending dialogs first lets Except find the refusal dialog as the
            // one new dialog.
            var open = HeadlessDialogs.Pending;
            Partner.Send("REGISTER", ("strLicenseKey", "ABCD-1234"), ("strPhoneName", "Partner phone"), ("strPhoneNumber", "+46700000001"));

            // The registration page shows the refusal; the user closes it.
            HeadlessDialog refusal = null;
            await Wait.Until(() => (refusal = HeadlessDialogs.Pending.Except(open).FirstOrDefault()) != null, 30000);
            // The refusal is closed with its first button, which lets the registration page send
            // its reply.
            HeadlessDialogs.Answer(refusal, refusal.Buttons[0]);

            Intent reply = await app.Reply("se.renrito.broadcast.partner.RSP_REGISTER");
            // A refused registration answers 2 with an empty token. The backend must still have
            // received a licence request containing the key.
            Assert.Equal(2, reply.GetIntExtra("intResult", -1));
            Assert.Equal(string.Empty, reply.GetStringExtra("strTokenId"));
            Assert.Contains(app.Backend.Data.LicenseRequests, request => request.ToJsonString().Contains("ABCD-1234"));
        }

        [Fact]
        public async Task LoginLogsTheUserInWithTheRegistrationsToken()
        {
            string token = await app.Registered();

            // A token other than the registration's token is refused with 4.
            Intent refused = await app.Ask("LOGIN", ("strTokenId", "another-token"), ("strUserName", "anna"), ("strPassWord", "1234"));
            Assert.Equal(4, refused.GetIntExtra("intResult", -1));

            // The pass-on bundle must come back unchanged in the LOGIN reply.
            var passOn = new Bundle();
            passOn.PutString("visit", "42");
            Intent reply = await app.Ask("LOGIN", ("strTokenId", token), ("strUserName", "anna"), ("strPassWord", "1234"), ("bndlPartnerPassOn", passOn));
            Assert.Equal(0, reply.GetIntExtra("intResult", -1));
            Assert.Equal("42", reply.GetBundleExtra("bndlPartnerPassOn").GetString("visit"));
            Assert.True(MainActivity.RenritoCore.LoginCompleted);
            // The logged-in user's id is expected to be 101.
            Assert.Equal("101", MainActivity.RenritoCore.AssistedLivingManager.Authorization.CurrentUserId);
        }

        [Fact]
        public async Task GetCoreInformationTellsTheRegistration()
        {
            await app.Registered();

            Bundle information = (await app.Ask("GET_CORE_INFORMATION")).GetBundleExtra("resultData");

            Assert.Equal("Test Care", information.GetString("CustomerName"));
            Assert.Equal("Test phone", information.GetString("RegisteredPhoneName"));
            Assert.Equal(MainActivity.RenritoCore.AppVersion, information.GetString("AppVersion"));
        }
    }

    [Collection(HeadCollection.Name)]
    public class ClientsTests
    {
        private readonly HeadApp app;

        public ClientsTests(HeadApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task GetCustomersListsTheClientsOfTheLoggedInUser()
        {
            Intent reply = await app.Ask("GET_CUSTOMERS", ("strTokenId", await app.LoggedIn()));

            Assert.Equal(0, reply.GetIntExtra("intResult", -1));
            // Sorting makes the order of the reply's ids irrelevant.
            Assert.Equal(new[] { "EXT-201", "EXT-202" }, reply.GetStringArrayExtra("resultData").OrderBy(id => id));
        }

        [Fact]
        public async Task CheckLockTellsTheKindOfDeviceOfEachKnownClient()
        {
            // The four ids include two known clients, a lower-case variant and an unknown id; only
            // the exact matches come back.
            Intent reply = await app.Ask("CHK_LOCK", ("strTokenId", await app.LoggedIn()), ("strExternalId", new[] { "EXT-202", "EXT-201", "ext-201", "EXT-999" }));

            // Karin has a lock (1), Olof a location (3); ids match case-sensitively.
            var found = reply.GetStringArrayExtra("resultDataExtra").Zip(reply.GetIntegerArrayListExtra("resultData").Select(type => type.IntValue()));
            // Zip pairs each returned id with its device type by position, so both arrays must be
            // in the same order.
            Assert.Equal(new[] { ("EXT-201", 1), ("EXT-202", 3) }, found.OrderBy(client => client.First));
        }
    }

    [Collection(HeadCollection.Name)]
    public class LockTests
    {
        /// <summary>
        /// The unlock button's automation id ends with the lock's serial number.
        /// </summary>
        private const string UnlockKarinsDoor = "com.renrito.Id.DeviceControlItemClientLockUnlockButton_KE38000001";

        private readonly HeadApp app;

        public LockTests(HeadApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task BtOpOpensTheClientsPageWhereTheUserUnlocksTheSimulatedLock()
        {
            TyraLock door = SimulatedDevices.All.OfType<TyraLock>().Single(l => l.SerialNumber == "KE38000001");
            Partner.Send("BT_OP", ("strTokenId", await app.LoggedIn()), ("strExternalId", "EXT-201"), ("intBtOpType", 0));

            // Show().Result blocks inside the polled condition until the screen text lists the
            // button.
            await Wait.Until(() => app.Screen.Show().Result.Contains($"#{UnlockKarinsDoor} \""), 30000);
            await app.Screen.Tap(UnlockKarinsDoor);

            Intent reply = await app.Reply("se.renrito.broadcast.partner.RSP_BT_OP");
            Assert.Equal(0, reply.GetIntExtra("intResult", -1));
            // The address is the one the lock data seed gives lock 1001.
            Assert.Equal("001A7DDA7101", reply.GetStringExtra("strDeviceAddr"));
            // The simulated lock itself must be unlocked, not only the reply successful.
            Assert.False(door.IsLocked);
        }

        [Fact]
        public async Task BtSearchAnswersTheClientsOfTheLocksInRange()
        {
            Intent reply = await app.Ask("BT_SEARCH", ("strTokenId", await app.LoggedIn()));

            Assert.Equal(0, reply.GetIntExtra("intResult", -1));
            // Contains allows other clients of locks in range to be listed as well.
            Assert.Contains("EXT-201", reply.GetStringArrayExtra("resultData"));
        }

        [Fact]
        public async Task ChangeBatteryRegistersTheNewBatteryOfTheClientsLock()
        {
            string token = await app.LoggedIn();

            Intent reply = await app.Ask("CHANGE_BATTERY", ("strTokenId", token), ("strExternalId", "EXT-201"));
            Assert.Equal(0, reply.GetIntExtra("intResult", -1));
            Assert.Equal("Registered battery change", reply.GetStringExtra("strResult"));

            // An unknown external id answers 10.
            Assert.Equal(10, (await app.Ask("CHANGE_BATTERY", ("strTokenId", token), ("strExternalId", "EXT-999"))).GetIntExtra("intResult", -1));
        }
    }

    [Collection(HeadCollection.Name)]
    public class HelpAFriendTests
    {
        private readonly HeadApp app;

        public HelpAFriendTests(HeadApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task HelpAFriendFromTheMenuTellsTheFriendsPhoneItsAddressAndCloses()
        {
            // Single fails if the devices file holds no friend phone, or more than one.
            FriendPhone friend = SimulatedDevices.All.OfType<FriendPhone>().Single();
            await app.LoggedIn();

            // The menu is opened first so that the help button is on the screen.
            await app.Screen.Menu();
            await app.Screen.Tap("com.renrito.Id.HelpAFriendButton");

            // The friend connects to the app's peer service and asks WHOAMI; the popup closes itself.
            await Wait.Until(() => friend.LearnedAddress == friend.Address && PopupNavigation.Instance.PopupStack.Count == 0, 10000);
        }
    }

    [Collection(HeadCollection.Name)]
    public class PushTests
    {
        private readonly HeadApp app;

        public PushTests(HeadApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task APushMessageReachesTheModuleOfItsContentType()
        {
            await app.LoggedIn();
            // The seed is edited under the backend data's Lock, because the backend is running
            // while the test changes it.
            lock (app.Backend.Data.Lock)
            {
                // The new status is set only at the backend; the wait below passes once the push
                // has brought it into the model.
                app.Backend.Data.Seed["Locks"].AsArray().Single(l => l["Id"].ToString() == "1002")["BatteryStatus"] = 2;
            }

            var push = new Intent(Application.Context, typeof(DalviDexFirebaseMessagingService)) { Action = "com.google.firebase.MESSAGING_EVENT" };
            // JsonContent is itself a JSON string, hence the double escaping.
            push.PutExtra("message", "{\"Id\":\"7\",\"ContentType\":\"LockBatteryStatusChanged\",\"JsonContent\":\"{\\\"LockId\\\":\\\"1002\\\"}\"}");
            Application.Context.StartService(push);

            // The model is polled for up to 10 s until it reports the lock's battery as critical.
            await Wait.Until(() => MainActivity.RenritoCore.DigitalKeyManager.Model.GetLockByObjectId("1002").Result.LastKnownBatteryStatus == BatteryStatus.Critical, 10000);
        }
    }

    [Collection(HeadCollection.Name)]
    public class NfcTests
    {
        /// <summary>
        /// This class takes no HeadApp; the collection fixture has already started the app whose
        /// core it uses.
        /// </summary>
        [Fact]
        public async Task ATagHeldToThePhoneDuringAScanIsTheScannedTagAndACancelledScanEndsWithNone()
        {
            // The scan is started without being awaited.
            Task<StartPrecisionNfcScanResponse> scan = new StartPrecisionNfcScanRequest().SetExecutingCore(MainActivity.RenritoCore).Process();
            // Holding the tag is retried until the scan accepts it.
            await Wait.Until(() => Phone.HoldNfcTag("04A224B2C55C80", "otp/cccjgjgkhcbbirdrfdnlnghhfgrtnnlgedjlftrbdeut#"));

            StartPrecisionNfcScanResponse scanned = await scan;
            Assert.Equal("04A224B2C55C80", scanned.NfcScannedTag.Id);
            Assert.Equal("otp/cccjgjgkhcbbirdrfdnlnghhfgrtnnlgedjlftrbdeut#", scanned.NfcScannedTag.Rtd);

            var cancelled = new StartPrecisionNfcScanRequest();
            scan = cancelled.SetExecutingCore(MainActivity.RenritoCore).Process();
            // Cancel returns true for a running scan, and the scan then ends with no tag.
            Assert.True(cancelled.Cancel());
            Assert.Null((await scan).NfcScannedTag);
            // With no scan running, holding a tag is not accepted.
            Assert.False(Phone.HoldNfcTag("04A224B2C55C80", "otp/cccjgjgkhcbb"));
        }
    }

    [Collection(HeadCollection.Name)]
    public class StoreTests
    {
        private readonly HeadApp app;

        public StoreTests(HeadApp app)
        {
            this.app = app;
        }

        [Fact]
        public async Task UpdateTheAppShowsTheStoresNewerVersionAndItsNotesAndUpgradeOpensTheStoreApp()
        {
            // The store advertises the next major version; for example, an AppVersion of 3.2.1
            // gives 4.0.0.
            string newer = $"{Version.Parse(MainActivity.RenritoCore.AppVersion).Major + 1}.0.0";
            app.Backend.Data.Seed["Store"] = new JsonObject { ["PackageName"] = Phone.PackageName, ["Version"] = newer, ["ReleaseNotes"] = "Faster unlocking." };
            // The environment variable points the app's store lookup at the backend stub.
            Environment.SetEnvironmentVariable("DALVIDEX_STORE_SERVER", app.Backend.Url);
            string opened = null;
            Phone.StoreOpened += page => opened = page;
            await app.LoggedIn();

            await app.Screen.Menu();
            await app.Screen.Tap("com.renrito.Id.UpdateAppButton");
            // The update page shows the new version with the release notes on the next line.
            await Wait.Until(() => app.Screen.Show().Result.Contains(newer + "\nFaster unlocking."), 10000);
            await app.Screen.Tap("com.renrito.Id.SoftwareUpdateNowButton");
            // Upgrading must open the store app on the app's own package page.
            await Wait.Until(() => opened == "market://details?id=" + Phone.PackageName);

            // The page stays behind the upgrade's progress until the store app is open.
            await Wait.Until(() => app.Screen.Show().Result.Contains("SoftwareUpdateLaterButton"));

            // Choosing Later closes the update page.
            await app.Screen.Tap("com.renrito.Id.SoftwareUpdateLaterButton");
            await Wait.Until(() => !app.Screen.Show().Result.Contains("SoftwareUpdatePage"));
        }
    }
}
