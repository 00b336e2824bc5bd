using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using DalviDexPI.Tests.SharedCore;
using SharedUI;
using SharedUI.Navigation;
using SharedUI.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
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

        internal static TestApp Start()
        {
            return new TestApp(new PipelineTestCore());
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
            // What a renderer does on the phone; a page sends its alerts only once it is set.
            IsPlatformEnabled = true;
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

    /// <summary>
    /// Receives the alerts that pages send to the platform, so a test can read and answer them.
    /// </summary>
    internal sealed class AlertRecorder : IDisposable
    {
        private const string AlertSignalName = "Xamarin.SendAlert";

        private readonly BlockingCollection<AlertArguments> alerts = new BlockingCollection<AlertArguments>();

        internal AlertRecorder()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, AlertSignalName, (page, alert) => alerts.Add(alert));
        }

        /// <summary>
        /// The next alert, or null when none comes within the time.
        /// </summary>
        internal AlertArguments Next(int milliseconds = 5000)
        {
            return alerts.TryTake(out var alert, milliseconds) ? alert : null;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, AlertSignalName);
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
