/*
 * Tests drive the PI app headlessly on an AppTestCore and check what its pages show and what its
 * partner integration answers. PIApp.Create registers the navigation service and an
 * overlay-permitting native proxy in the global DependencyService and builds the PIUI, so it must
 * run before PIApp.Load. Load hands the app to the headless platform and waits until the main page
 * is showing. Find and FindAll walk the logical tree to reach controls, which are then driven on
 * the main thread. All classes share AppCollection, so xUnit runs them one at a time over the same
 * process-wide DependencyService and platform state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.Settings;
using DalviDex.Integration.DalsaTra;
using DalviDexPI.Tests.App;
using DalviDexPI.Tests.AssistedLiving;
using DalviDexPI.Tests.UI;
using DalviDexPIUI;
using DalviDexPIUI.Pages;
using DalviDexSharedUI.CustomControls.Repeaters.ClientsRepeater;
using DalviDexSharedUI.Pages;
using RalriTra.Identification;
using RalriTra.Transports;
using SharedCore.Device;
using SharedCore.Identification;
using SharedCore.Sessions.Transports;
using SharedResources.AutomationIds;
using SharedResources.AutomationIds.SharedUI;
using SharedResources.Resources;
using SharedUI;
using SharedUI.Controls.InformationSegments;
using SharedUI.Navigation;
using Stubs.Android;
using Stubs.Android.Devices;
using Stubs.Host;
using TellaRen.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DalviDexPI.Tests.Pages
{
    /// <summary>
    /// Sharing AppCollection keeps these tests from running in parallel with the other app tests,
    /// which change the same global registrations.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class PIUITests
    {
        [Fact]
        public async Task PIUIStartsOnTheSplashPageRunsInitAndShowsTheMainPageWithTheFlyout()
        {
            // A fresh install: init finds no registration, and the app waits for the partner to register it.
            using AppTestCore core = AppTestCore.Start();
            // The splash page is the detail's current page as soon as the app is constructed,
            // before anything is loaded.
            PIUI app = PIApp.Create(core);
            Assert.Equal(AutomationIds.PI.DigitalKeyManagement.SplashPage.PageId, app.FlyoutPage.Detail.CurrentPage.AutomationId);

            // Load returns once the main page shows, even without a registration; the state below
            // tells the unregistered case apart.
            await PIApp.Load(app);

            Assert.Equal(AppState.RegistrationStarted, app.AppState);
            // Init does not complete because there is no registration to initialise from.
            Assert.False(core.InitCompleted);
            // Find throws if nothing matches, so this also proves the About entry is in the flyout
            // before registration.
            Assert.NotNull(PIApp.Find<InformationSegmentWithIcons>(app.FlyoutPage.Flyout, s => s.AutomationId == ((SharedFlyoutMenuPage)AutomationIds.PI.CommonPI.FlyoutMenuPage).AboutButton));
            Assert.True(app.FlyoutPage.IsGestureEnabled);
        }

        [Fact]
        public async Task TheFlyoutsAboutPageShowsTheCoreInformation()
        {
            using AppTestCore core = await AppTestCore.StartRegistered();
            PIUI app = await PIApp.Load(PIApp.Create(core));
            Assert.Equal(AppState.HomeScreenShowing, app.AppState);

            var about = PIApp.Find<InformationSegmentWithIcons>(app.FlyoutPage.Flyout, s => s.AutomationId == ((SharedFlyoutMenuPage)AutomationIds.PI.CommonPI.FlyoutMenuPage).AboutButton);
            // Xamarin elements are touched on the main thread, so the tap is marshalled there and
            // awaited.
            await Device.InvokeOnMainThreadAsync(about.TapObject);
            // The About page is pushed modally, so the test waits for it to become the top of the
            // modal stack.
            await Wait.Until(() => app.NavigationService.ModalStack.LastOrDefault()?.AutomationId == AutomationIds.PI.Shared.AboutPage.Page);

            // Each header segment is keyed by its header text; ToDictionary throws if two segments
            // share a header.
            var shown = PIApp.FindAll<InformationSegmentWithHeader>(app.NavigationService.ModalStack.Last()).ToDictionary(s => s.Header.Text, s => s.Information.Text);
            Assert.Equal("Test Care", shown[SharedResource.TextAboutCustomer]);
            Assert.Equal("Test phone", shown[SharedResource.TextAboutRegisteredPhonename]);
            Assert.Equal("+46700000000", shown[SharedResource.TextAboutRegisteredPhonenumber]);
            // Version and device id are compared with the core's own values, not fixed strings.
            Assert.Equal(core.CoreInfo.AppVersion, shown[SharedResource.TextAboutAppVersion]);
            Assert.Equal(core.CoreInfo.DeviceId, shown[SharedResource.TextAboutDeviceID]);
        }

        [Fact]
        public async Task ClientsListPageListsTheLoggedInResourcesClientsAndFiltersOnSearchText()
        {
            using AppTestCore core = await AppTestCore.StartLoggedIn();
            PIUI app = await PIApp.Load(PIApp.Create(core));
            // The partner app hands over its token before a page is opened.
            SharedAppUI.SetAppToken(core.CoreToken);

            // The page is built, initialised and pushed on the main thread; InitializePage runs
            // before PushAsync so the list is filled when it appears.
            ClientsListPage page = await Device.InvokeOnMainThreadAsync(async () =>
            {
                var clientsListPage = new ClientsListPage();
                await clientsListPage.InitializePage();
                await app.NavigationService.PushAsync(clientsListPage);
                return clientsListPage;
            });
            // The predicate accepts any list, so this takes the first ListView found depth-first.
            ListView allClients = PIApp.Find<ListView>(page, list => true);
            // Names sorts the items, so the order the page lists them in does not matter.
            Assert.Equal(new[] { "Karin Andersson", "Olof Nilsson" }, Names(allClients));

            var search = PIApp.Find<SearchBar>(page, bar => bar.AutomationId == AutomationIds.PI.DigitalKeyManagement.ClientsListPage.SearchAllClientsBar);
            // The search text is lower case, so the filter matches regardless of case; the list
            // updates after the change, hence the wait below.
            await Device.InvokeOnMainThreadAsync(() => search.Text = "olof");
            await Wait.Until(() => Names(allClients).SequenceEqual(new[] { "Olof Nilsson" }));
        }

        /// <summary>
        /// Returns the item names of the list sorted, so it can be compared with a fixed array.
        /// </summary>
        private static string[] Names(ListView list)
        {
            // The cast throws InvalidCastException if the source does not hold ClientItem objects.
            return ((IEnumerable<ClientItem>)list.ItemsSource).Select(item => item.Name).OrderBy(name => name).ToArray();
        }
    }

    /// <summary>
    /// Same collection as the other app tests because it replaces global DependencyService
    /// singletons.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class PerformRegistrationPageTests
    {
        [Fact]
        public async Task APhoneThatCannotReadItsBluetoothAddressRegistersWithTheAddressAFriendsPhoneGivesIt()
        {
            using AppTestCore core = AppTestCore.Start();
            PIUI app = await PIApp.Load(PIApp.Create(core));
            // These three singletons replace the app's registrations for the rest of the process,
            // including later tests in the collection.
            DependencyService.RegisterSingleton<IUniqueDeviceIdentifier>(new NativeUniqueDeviceIdentifier());
            DependencyService.RegisterSingleton<ISessionTransportFactory>(new NativeTransportFactory());
            DependencyService.RegisterSingleton<IBluetoothPermission>(new BluetoothPermissionGranted());
            // The simulated devices come from a devices.json copied beside the test assembly.
            SimulatedDevices.Load(Path.Combine(AppContext.BaseDirectory, "DigitalKey", "devices.json"));
            // With its own address hidden the phone must ask a nearby phone for it; the flag is
            // restored in finally so later tests see the address again.
            Phone.BluetoothAddressHidden = true;
            try
            {
                // The page is configured as if a registration code pointing at the test backend
                // had been scanned.
                var page = new PerformRegistrationPage(AssistedLivingTestCore.ScannedConfiguration(core.Backend.Url));
                // RunContinuationsAsynchronously keeps the test's continuation from running inline
                // on the thread that raises the page event; TrySet ignores any second completion
                // or failure.
                var registered = new TaskCompletionSource<ApplicationRegistrationResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
                page.RegistrationCompleted += (sender, response) => registered.TrySetResult(response);
                page.RegistrationFailed += (sender, error) => registered.TrySetException(error);
                // The push is fired without awaiting; completion is observed only through the two
                // page events.
                Device.BeginInvokeOnMainThread(() => app.NavigationService.PushPopupAsync(page));
                // WaitAsync throws TimeoutException after 20 s, and a RegistrationFailed error is
                // rethrown here.
                await registered.Task.WaitAsync(TimeSpan.FromSeconds(20));
            }
            finally
            {
                // Restored even when the registration fails or times out.
                Phone.BluetoothAddressHidden = false;
            }

            // The friend answered WHOAMI with the address it sees, and the registration went on with it.
            string address = Phone.BluetoothAddress.Replace(":", "");
            Assert.Equal(address, core.Settings.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress));
            // Single also asserts the backend holds exactly one device.
            Assert.Equal(address, Assert.Single(core.Backend.Data.Devices).BluetoothAddress);
        }
    }

    /// <summary>
    /// Same collection as the app tests, since it loads the app on the shared platform.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class DalsaTraIntegrationApiTests
    {
        [Fact]
        public async Task GetCustomersAndCheckLocksAnswerFromTheCache()
        {
            using AppTestCore core = await AppTestCore.StartLoggedIn();
            // The app is loaded so the integration API has an initialised core to answer from.
            await PIApp.Load(PIApp.Create(core));
            var partner = new PartnerApp();
            // The API is given the recording PartnerApp as its transport and marked as bound.
            var api = new DalsaTraIntegrationApi(partner) { IsServiceBound = true };

            await api.GetCustomers(core.CoreToken, null);
            // Sorted because the order of the customer list is not part of what is checked.
            Assert.Equal(new[] { "EXT-201", "EXT-202" }, partner.Customers.OrderBy(id => id));

            // Ids match case-sensitively; each found client has the type of its first kind of device:
            // Karin a lock (1), Olof a location (3).
            await api.CheckLocks(core.CoreToken, new[] { "EXT-202", "EXT-201", "ext-201", "EXT-999" }, null);
            // Only found ids come back, so "ext-201" and "EXT-999" are absent; the asserted pairs
            // come from PartnerApp zipping ids with types by position.
            Assert.Equal(new[] { ("EXT-201", 1), ("EXT-202", 3) }, partner.CheckedLocks.OrderBy(found => found.Item1));

            // A token that is not the core's gets a generic registration reply instead of a
            // customer list.
            await api.GetCustomers("another-token", null);
            Assert.Equal(("se.renrito.broadcast.partner.RSP_GET_CUSTOMERS", 4), partner.Replies.Last());
        }

        /// <summary>
        /// The partner app's end of the broadcasts: what it was answered.
        /// </summary>
        private class PartnerApp : IDalsaTraIntegrationTransport
        {
            /// <summary>
            /// External client ids received in every customer response, appended in arrival order.
            /// </summary>
            internal List<string> Customers { get; } = new List<string>();

            /// <summary>
            /// Pairs of id and found object type from every lock check response.
            /// </summary>
            internal List<(string, int)> CheckedLocks { get; } = new List<(string, int)>();

            /// <summary>
            /// Action and code of every generic reply; the message and bundle are dropped.
            /// </summary>
            internal List<(string, int)> Replies { get; } = new List<(string, int)>();

            public Task SendGetCustomersResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds)
            {
                Customers.AddRange(externalClientIds);
                return Task.CompletedTask;
            }

            public Task SendCheckLocksResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds, List<int> foundClientObjectTypes)
            {
                // Zip pairs ids and types by position and stops at the shorter list.
                CheckedLocks.AddRange(externalClientIds.Zip(foundClientObjectTypes));
                return Task.CompletedTask;
            }

            public void SendGenericRegistrationResponse(string contractResponse, int contractCode, object partnerBundle, string message, string partnerPackageName)
            {
                Replies.Add((contractResponse, contractCode));
            }

            /// <summary>
            /// Every member the tests do not expect throws, so an unexpected call fails the test.
            /// </summary>
            public void MoveBack() => throw new NotSupportedException();
            public void Focus() => throw new NotSupportedException();
            public void UpdateTransportStatusNotification(string message) => throw new NotSupportedException();
            public Task SendRegistrationResponse(string contractResponse, int contractCode, object partnerBundle, string message, string partnerPackageName, string token) => throw new NotSupportedException();
            public Task StartIntegrationService() => throw new NotSupportedException();
            public Task StopIntegrationServiceResponse() => throw new NotSupportedException();
            public Task SendBtOpSuccessResponse(object partnerBundle, string partnerPackageName, string deviceControlled) => throw new NotSupportedException();
            public Task SendCoreInformationResponse(object partnerBundle, string partnerPackageName, CoreInformation coreInformation) => throw new NotSupportedException();
            public Task SendSearchDeviceResponse(object partnerBundle, string partnerPackageName, List<string> externalClientIds) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The PI app as the phone's start makes it: on the app core, with the navigation service and
    /// a phone that lets the app draw over other apps.
    /// </summary>
    internal static class PIApp
    {
        /// <summary>
        /// Registrations happen before the PIUI is constructed and stay in the global
        /// DependencyService afterwards.
        /// </summary>
        internal static PIUI Create(AppTestCore core)
        {
            DependencyService.Register<INavigationService, NavigationService>();
            // DispatchProxy generates an INativeImplementations whose every call is routed to
            // OverlayPermittedPhone.Invoke.
            DependencyService.RegisterSingleton(DispatchProxy.Create<INativeImplementations, OverlayPermittedPhone>());
            return new PIUI(core);
        }

        /// <summary>
        /// Loads the app into the headless platform and returns once the splash page has given way
        /// to the main page.
        /// </summary>
        internal static async Task<PIUI> Load(PIUI app)
        {
            HeadlessPlatform.LoadApplication(app);
            // Waits up to 20000 ms for both the main page and the enabled flyout gesture; the
            // gesture check means the flyout is usable.
            await Wait.Until(() => app.FlyoutPage.Detail.CurrentPage is MainPage && app.FlyoutPage.IsGestureEnabled, 20000);
            return app;
        }

        internal static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            // First throws InvalidOperationException when no element of type T matches.
            return FindAll<T>(root).First(match);
        }

        internal static IEnumerable<T> FindAll<T>(Element root) where T : Element
        {
            // Walks the logical children depth-first in pre-order, yielding each parent before its
            // descendants; the walk is lazy, so Find stops at the first match.
            foreach (Element child in ((IElementController)root).LogicalChildren)
            {
                if (child is T found)
                {
                    yield return found;
                }
                // Recursion re-yields every match found below this child.
                foreach (T below in FindAll<T>(child))
                {
                    yield return below;
                }
            }
        }

        public class OverlayPermittedPhone : AppTestCore.Phone
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Only IsOverlayPermissionGranted is answered here, with true; any other call goes
                // to the base phone.
                return targetMethod.Name == nameof(INativeImplementations.IsOverlayPermissionGranted) ? true : base.Invoke(targetMethod, args);
            }
        }
    }
}
