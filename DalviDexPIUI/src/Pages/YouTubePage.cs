/*
 * Modal page that shows the view model's Html in a WebView, or a "could not be loaded" message in
 * its place. Both views sit in the same grid cell, and their visibility is bound to
 * ShowEmptyState, inverted for the WebView, so one of them shows at a time. InitializePage closes
 * the flyout and turns off its swipe gesture, and CleanUpPage turns the gesture back on. The page
 * keeps the view model it is given and disposes it when the page is disposed.
 */
using System.Threading.Tasks;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Pages;
using SharedUI.ValueConveters;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using DalviDexPIUI.Viewmodels;
using DalviDexSharedUI.Appearance;

namespace DalviDexPIUI.Pages
{
    public class YouTubePage : AbstractRenritoModalPage
    {
        private readonly YouTubeViewModel viewModel;

        public YouTubePage(YouTubeViewModel viewModel) : base(true, true)
        {
            this.viewModel = viewModel;
            this.Title = viewModel.Title;

            var htmWebViewSource = new HtmlWebViewSource();
            // Html is bound rather than set once, so the shown content follows later changes to
            // the view model's Html.
            htmWebViewSource.SetBinding(HtmlWebViewSource.HtmlProperty, new Binding(nameof(YouTubeViewModel.Html)));

            var webView = new WebView()
            {
                Source = htmWebViewSource,
            };
            webView.SetBinding(WebView.IsVisibleProperty, new Binding(nameof(YouTubeViewModel.ShowEmptyState), converter: new InvertBooleanValueConverter()));


            var noInternetView = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 16,
                Padding = 16,
                Children = {
                    SharedControls.LoadImage(DalviDexSharedImages.NoInternet, 0, 0),
                    SharedControls.GetLabelCenter(SharedResource.TextTheVideoCouldNotBeLoaded, NamedSize.Medium, 0, SharedStyles.PrimaryTextColor, null, FontAttributes.None),
                }
            };
            // WebView.IsVisibleProperty is the same IsVisible property that every view inherits,
            // so the message shows exactly when ShowEmptyState is true.
            noInternetView.SetBinding(WebView.IsVisibleProperty, new Binding(nameof(YouTubeViewModel.ShowEmptyState)));

            // Neither child is given a row or column, so both land in cell 0,0 and overlap;
            // visibility decides which one is seen.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                   webView,
                   noInternetView,
                }
            };
            base.TopLayout.Children.Add(grid);

            // The context is set after all bindings exist, and they resolve against this view
            // model from here on.
            this.BindingContext = viewModel;
        }

        public override void CleanUpPage()
        {
            SharedAppUI.Current.FlyoutPage.IsGestureEnabled = true;
        }

        public override Task InitializePage()
        {
            SharedAppUI.Current.FlyoutPage.IsPresented = false;
            SharedAppUI.Current.FlyoutPage.IsGestureEnabled = false;

            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The view model is disposed only on explicit disposal, when disposing is true,
            // because the page owns the instance passed to its constructor.
            if (disposing)
            {
                this.viewModel.Dispose();
            }
        }
    }
}
