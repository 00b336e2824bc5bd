// Stands in for the page side of Forms' Android platform: what FormsAppCompatActivity.LoadApplication
// sets up (the Platform that shows Application.MainPage and the modal pages) and what the page
// renderers do (PageRenderer, FlyoutPageRenderer, NavigationPageRenderer and TabbedPageRenderer
// with their fragments): a page gets a renderer, and so is platform-enabled, when it is first
// shown and keeps it while it stays in the app's page tree; the pages on screen get Appearing and
// the pages that leave the screen get Disappearing. No views are drawn.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessPlatform
    {
        // Only the main thread reads or changes these.
        static readonly HashSet<Page> renderedPages = new HashSet<Page>();
        static readonly List<Page> appearedPages = new List<Page>();
        static Application application;

        /// <summary>
        /// The page part of FormsAppCompatActivity.LoadApplication: from now on the app's MainPage
        /// and modal pages are shown. Pages of an app loaded before leave the screen, and its open
        /// dialogs go with its window.
        /// </summary>
        public static void LoadApplication(Application newApplication)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (application != null)
                {
                    application.PropertyChanged -= OnApplicationPropertyChanged;
                    application.ModalPushed -= OnModalPushed;
                    application.ModalPopped -= OnModalPopped;
                }

                application = newApplication;
                application.PropertyChanged += OnApplicationPropertyChanged;
                application.ModalPushed += OnModalPushed;
                application.ModalPopped += OnModalPopped;
                HeadlessDialogs.Clear();
                Update();
            });
        }

        static void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Device.BeginInvokeOnMainThread(Update);
            }
        }

        static void OnModalPushed(object sender, ModalPushedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(Update);
        }

        static void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(Update);
        }

        // The changes that the renderers of NavigationPage and TabbedPage (CurrentPage) and of
        // FlyoutPage (Flyout, Detail) follow.
        static void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NavigationPage.CurrentPage) || e.PropertyName == nameof(FlyoutPage.Flyout)
                || e.PropertyName == nameof(FlyoutPage.Detail))
            {
                Device.BeginInvokeOnMainThread(Update);
            }
        }

        /// <summary>
        /// Brings the platform in line with the page tree: the top modal page, or MainPage when
        /// there is none, is on screen with the current page of each NavigationPage and TabbedPage
        /// in it and both pages of each FlyoutPage (whether or not the flyout is open, as on
        /// Android). The pages below a modal page have disappeared.
        /// </summary>
        static void Update()
        {
            var tree = new HashSet<Page>();
            var shown = new List<Page>();
            if (application?.MainPage != null)
            {
                var roots = new List<Page> { application.MainPage };
                roots.AddRange(application.NavigationProxy.ModalStack.ToArray());
                foreach (var root in roots)
                {
                    AddTree(root, tree);
                }

                AddShown(roots.Last(), shown);
            }

            foreach (var page in shown)
            {
                if (renderedPages.Add(page))
                {
                    page.IsPlatformEnabled = true;
                    page.PropertyChanged += OnPagePropertyChanged;
                }
            }

            // The pages leave the screen innermost first, and come onto it outermost first.
            foreach (var page in appearedPages.Except(shown).Reverse().ToList())
            {
                appearedPages.Remove(page);
                ((IPageController)page).SendDisappearing();
            }

            foreach (var page in shown.Except(appearedPages).ToList())
            {
                appearedPages.Add(page);
                ((IPageController)page).SendAppearing();
            }

            foreach (var page in renderedPages.Where(page => !tree.Contains(page)).ToList())
            {
                renderedPages.Remove(page);
                page.PropertyChanged -= OnPagePropertyChanged;
                page.IsPlatformEnabled = false;
            }
        }

        static void AddTree(Page page, HashSet<Page> tree)
        {
            tree.Add(page);
            foreach (var child in ((IPageController)page).InternalChildren.ToArray().OfType<Page>())
            {
                AddTree(child, tree);
            }
        }

        static void AddShown(Page page, List<Page> shown)
        {
            if (page == null)
            {
                return;
            }

            shown.Add(page);
            if (page is IPageContainer<Page> container)
            {
                AddShown(container.CurrentPage, shown);
            }
            else if (page is FlyoutPage flyoutPage)
            {
                AddShown(flyoutPage.Flyout, shown);
                AddShown(flyoutPage.Detail, shown);
            }
        }
    }
}
