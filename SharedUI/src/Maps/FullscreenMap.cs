/*
 * Shows the view model's target in a full-screen popup: a navigation bar with the target name and
 * a close button sits above a movable map. The map reads TargetPositions through a binding on the
 * view model, and CleanUpPage removes that binding and context again.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedResources.Styles;
using SharedUI.Pages;
using Xamarin.Forms;

namespace SharedUI.Maps
{
    /// <summary>
    /// Popup filling the screen with a movable map of the view model's target positions. The
    /// close button removes the popup; removal disposes it, which releases WaitForPageToPop.
    /// </summary>
    public class FullscreenMap : AbstractPopupPage
    {
        private const string DEBUG_TAG = nameof(FullscreenMap);

        private readonly MapController map;

        public FullscreenMap(IMapViewModel mapViewModel)
        {
            AutomationId = AutomationIds.Shared.FullScreenMap.Map;

            // Scrolling and zoom are enabled and the device's own position is shown. Because this
            // is not a preview, the map keeps no fixed 200 height and fills the space below the
            // bar.
            map = new MapController(isReadOnly: false, showDeviceMovement: true, isPreview: false)
            {
                TargetName = mapViewModel.TargetName,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The path resolves against the view model set as context on the next line, so
            // TargetLocation follows TargetPositions and the map watches that list for changes.
            map.SetBinding(MapController.TargetLocationProperty, new Binding(path: nameof(IMapViewModel.TargetPositions)));
            map.BindingContext = mapViewModel;

            var closeButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = SharedControls.LoadIconAsSource("\uE911", SharedStyles.NavigationBarTextColor)
            };
            closeButton.Clicked += CloseButton_Clicked;

            var navigationBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = SharedStyles.NavigationBarBackgroundColor,
                Padding = SharedStyles.GetThickness16(),
                Children =
                {
                    new Label
                    {
                        // The title repeats TargetName, which also labels the map pin.
                        Text = mapViewModel.TargetName,
                        TextColor = SharedStyles.NavigationBarTextColor,
                        FontSize = SharedStyles.GetFontSize(NamedSize.Large, typeof(Label)),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    closeButton
                }
            };

            Content = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = SharedStyles.BackgroundColor,
                Children = { navigationBar, map }
            };
        }

        /// <summary>
        /// As an event handler this is async void, so the button does not wait for the popup's
        /// removal.
        /// </summary>
        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            await SharedAppUI.Current.NavigationService.RemovePopupPageAsync(this, true);
        }

        /// <summary>
        /// There is nothing to load; the constructor builds the whole page.
        /// </summary>
        public override Task InitializePage()
        {
            Logger.Info(DEBUG_TAG, "Page is initializing");
            return Task.CompletedTask;
        }

        public override void CleanUpPage()
        {
            // Removing the binding stops the map from following TargetPositions. Clearing the
            // context drops its reference to the view model.
            map.RemoveBinding(MapController.TargetLocationProperty);
            map.BindingContext = null;
        }
    }
}
