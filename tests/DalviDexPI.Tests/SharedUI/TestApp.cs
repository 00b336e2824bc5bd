using System;
using System.Threading.Tasks;
using DalviDexPI.Tests.SharedCore;
using SharedUI;
using SharedUI.Navigation;
using SharedUI.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DalviDexPI.Tests.UI
{
    /// <summary>
    /// The tests of this collection make their own Application.Current, so they run one after the
    /// other.
    /// </summary>
    [CollectionDefinition("SharedUI app", DisableParallelization = true)]
    public class SharedUIAppCollection
    {
    }

    /// <summary>
    /// The smallest SharedAppUI: a flyout page whose detail navigation starts at a TestPage, on a
    /// PipelineTestCore. The app's NavigationService is registered as the phone's start does.
    /// </summary>
    internal class TestApp : SharedAppUI
    {
        static TestApp()
        {
            DependencyService.Register<INavigationService, NavigationService>();
        }

        private TestApp(PipelineTestCore core) : base(core)
        {
            TestCore = core;
            FlyoutPage = new TestFlyoutPage(new TestPage("root"));
            MainPage = FlyoutPage;
        }

        internal PipelineTestCore TestCore { get; }

        /// <summary>
        /// A new app, loaded into the headless platform as the phone's MainActivity does.
        /// </summary>
        internal static TestApp Start()
        {
            var app = new TestApp(new PipelineTestCore());
            HeadlessPlatform.LoadApplication(app);
            return app;
        }

        public override Task NfcIconTapped()
        {
            return Task.CompletedTask;
        }
    }

    internal class TestFlyoutPage : SharedFlyoutPage
    {
        internal TestFlyoutPage(AbstractRenritoPage detail) : base(new ContentPage { Title = "Menu" }, detail)
        {
        }
    }

    internal class TestPage : AbstractRenritoPage
    {
        internal TestPage(string title)
        {
            Title = title;
        }

        internal bool CleanedUp { get; private set; }

        public override Task InitializePage()
        {
            return Task.CompletedTask;
        }

        public override void CleanUpPage()
        {
            CleanedUp = true;
        }
    }

    internal class TestPopup : AbstractPopupPage
    {
        internal bool CleanedUp { get; private set; }

        public override Task InitializePage()
        {
            return Task.CompletedTask;
        }

        public override void CleanUpPage()
        {
            CleanedUp = true;
        }
    }

    internal static class Dialogs
    {
        /// <summary>
        /// The oldest open dialog, once one is open.
        /// </summary>
        internal static async Task<HeadlessDialog> Next()
        {
            await Wait.Until(() => HeadlessDialogs.Pending.Count > 0);
            return HeadlessDialogs.Pending[0];
        }
    }

    internal static class Wait
    {
        internal static async Task Until(Func<bool> condition, int milliseconds = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "The condition did not come true in time.");
                await Task.Delay(10);
            }
        }
    }
}
