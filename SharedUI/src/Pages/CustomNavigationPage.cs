/*
 * Navigation page with the shared bar colours that disposes pages as they leave the stack. A
 * single pop disposes the popped page, and a pop to root disposes each page removed, so cleanup
 * such as AbstractRenritoPage's runs without callers disposing pages themselves.
 */
namespace SharedUI.Pages
{
    using System;
    using SharedCore.Logging;
    using SharedResources.Styles;

    using Xamarin.Forms;

    using NavigationPage = Xamarin.Forms.NavigationPage;

    public class CustomNavigationPage : NavigationPage
    {
        private const string DEBUG_TAG = nameof(CustomNavigationPage);

        public CustomNavigationPage(Page content)
            : base(content)
        {
            this.BarBackgroundColor = SharedStyles.NavigationBarBackgroundColor;
            this.BarTextColor = SharedStyles.NavigationBarTextColor;
            this.Init();
        }

        private void Init()
        {
            // Dispose pages as soon as they're popped
            this.Popped += (sender, e) =>
            {
                Logger.Info(DEBUG_TAG, $"Popped Page: {e.Page}");
                // Pages that do not implement IDisposable are only logged.
                if (e.Page is IDisposable popped)
                {
                    popped.Dispose();
                }
            };
            this.Pushed += (sender, e) =>
            {
                Logger.Info(DEBUG_TAG, $"Pushed Page: {e.Page}");
            };
            this.PoppedToRoot += (sender, e) =>
            {
                // Here e.Page is the root that stays on the stack; the pages actually removed come
                // from PoppedPages, which is why the cast is needed.
                Logger.Info(DEBUG_TAG, $"Popped to Root page: {e.Page}");
                if (e is PoppedToRootEventArgs args)
                {
                    foreach (var page in args.PoppedPages)
                    {
                        Logger.Info(DEBUG_TAG, $"Popped Page: {page}");
                        if (page is IDisposable popped)
                        {
                            popped.Dispose();
                        }
                    }
                }
            };
        }
    }
}
