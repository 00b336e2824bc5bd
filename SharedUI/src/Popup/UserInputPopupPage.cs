/*
 * Shows a text entry dialog with a header, a description, an entry and OK/Cancel buttons, sliding
 * in with UserAnimation. OK raises OnUserInputComplete with the entry's text and starts closing
 * the popup. Cancel closes it without raising that event. Both buttons then signal
 * WaitForPageToPop. Background taps do not close the dialog, and with isCancelable false the
 * cancel button is hidden, which leaves OK as the only button.
 */
using Rg.Plugins.Popup.Interfaces.Animations;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI.Controls;
using SharedUI.Controls.Buttons;
using SharedUI.Controls.InformationSegments;
using SharedUI.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SharedUI.Popup
{
    public class UserInputPopupPage : AbstractPopupPage
    {
        readonly EntryWithIcon entry;

        public event EventHandler<string> OnUserInputComplete;

        public UserInputPopupPage(string headerText, string descriptionText, string entryPlaceHolder, bool isCancelable = true, bool isPassword = false)
        {
            AutomationId = AutomationIds.Shared.UserInputPopupPage.Page;
            // Taps outside the card are ignored, so closing is left to the buttons.
            CloseWhenBackgroundIsClicked = false;
            Animation = new UserAnimation();

            Grid mainGrid = SharedControls.GetMainGrid();
            mainGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainGrid.VerticalOptions = LayoutOptions.Center;

            mainGrid.BackgroundColor = Color.Transparent;
            // Three auto-height rows hold, in order, the information segment, the entry and the
            // button row. The single star column spans the full width.
            mainGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto) },
                new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto) },
                new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto) }
            };

            mainGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = new GridLength(100, GridUnitType.Star) }
            };

            InformationSegmentWithHeader informationSegment = new InformationSegmentWithHeader(headerText, descriptionText, true);
            informationSegment.Header.AutomationId = AutomationIds.Shared.UserInputPopupPage.Header;
            informationSegment.Information.AutomationId = AutomationIds.Shared.UserInputPopupPage.Description;

            // IsPassword masks the typed text when the caller passes isPassword as true.
            entry = new EntryWithIcon(SharedControls.LoadIconAsSource("\uE98D"), SharedControls.LoadIconAsSource("\uE93C", SharedStyles.AppThemeColor), SharedStyles.AppThemeColor)
            {
                AutomationId = AutomationIds.Shared.UserInputPopupPage.Entry,
                Placeholder = entryPlaceHolder,
                IsPassword = isPassword
            };

            RenritoButton cancelButton = new RenritoButton
            {
                Text = SharedResource.ButtonCancel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = isCancelable,
                AutomationId = AutomationIds.Shared.UserInputPopupPage.CancelButton
            };
            cancelButton.Clicked += CancelButton_Clicked;

            RenritoButton okayButton = new RenritoButton
            {
                Text = SharedResource.ButtonOk,
                BackgroundColor = SharedStyles.PayDayGreen,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = AutomationIds.Shared.UserInputPopupPage.OkayButton
            };
            okayButton.Clicked += OkayButton_Clicked;

            StackLayout layoutForButtons = new StackLayout
            {
                Spacing = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(16, 0, 16, 16),
                Orientation = StackOrientation.Horizontal,
                Children = { cancelButton, okayButton }
            };

            mainGrid.Children.Add(informationSegment, 0, 0);
            mainGrid.Children.Add(entry, 0, 1);
            mainGrid.Children.Add(layoutForButtons, 0, 2);

            // VerticalOptions Start with a 64-unit top margin places the card near the top of the
            // screen, 48 units in from each side.
            Content = new RoundFrame()
            {
                BackgroundColor = SharedStyles.BackgroundGrayColor,
                BorderColor = SharedStyles.BackgroundColor,
                Margin = new Thickness(48, 64, 48, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Content = mainGrid
            };
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            // The pop is started but not awaited, so the signal below is set before the popup has
            // finished closing.
            SharedAppUI.Current.NavigationService.PopPopupAsync(true);

            WaitForPageToPop.Set();
        }
        void OkayButton_Clicked(object sender, EventArgs e)
        {
            // Raised before the pop starts, so handlers run while the dialog is still open.
            OnUserInputComplete?.Invoke(this, entry.Text);
            SharedAppUI.Current.NavigationService.PopPopupAsync(true);

            WaitForPageToPop.Set();
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            await base.OnAppearingAnimationEndAsync();
        }

        public override Task InitializePage()
        {
            return Task.CompletedTask;
        }

        public override void CleanUpPage()
        {
            
        }
    }
}
