/*
 * Shows a modal loading popup: a running activity indicator, a centered message and an optional
 * cancel label, stacked in a three-row grid inside a rounded frame. The constructor builds the
 * whole layout. Later changes go through the LoadingMessage, CancelAction and CancelText setters,
 * which post their label updates to the main thread, so background code can call them. The cancel
 * label is visible only while an action is set and the cancel text is not blank, and IsCancelable
 * checks the same rule again before a click runs the action.
 */
using System;
using Rg.Plugins.Popup.Pages;
using SharedResources.AutomationIds;
using SharedResources.Styles;
using SharedUI.Controls;
using SharedUI.Pages;
using Xamarin.Forms;

namespace SharedUI.Popup
{
    public class LoadingProgressPopupPage : AbstractPopupPage
    {
        private readonly RenritoClickableLabel cancelLabel;
        readonly Label loadingMessage;
        /// <summary>
        /// Replaced through the CancelAction setter and read by IsCancelable and Cancel_Clicked.
        /// </summary>
        Action cancelAction;

        public LoadingProgressPopupPage(string loadingMessageText, Action cancelAction = null, string cancelText = "")
        {
            AutomationId = AutomationIds.Shared.LoadingProgressPopupPage.Page;
            // Background taps do not close the popup, so it stays until other code removes it.
            CloseWhenBackgroundIsClicked = false;
            Animation = new UserAnimation();

            this.cancelAction = cancelAction;

            var grid = SharedControls.GetMainGrid();
            grid.Margin = SharedStyles.GetThickness16(true, true, true, true);
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.VerticalOptions = LayoutOptions.Center;
            grid.BackgroundColor = Color.Transparent;

            // Three content-sized rows hold, top to bottom, the indicator, the message and the
            // cancel label.
            grid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition
                {
                    Height = new GridLength(0, GridUnitType.Auto)
                },
                new RowDefinition
                {
                    Height = new GridLength(0, GridUnitType.Auto)
                },
                new RowDefinition
                {
                    Height = new GridLength(0, GridUnitType.Auto)
                },
            };

            // A single star column spans the full width, so the weight of 100 has no relative
            // effect.
            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    Width = new GridLength(100, GridUnitType.Star)
                }
            };

            loadingMessage = SharedControls.GetLabelCenter(loadingMessageText);

            loadingMessage.AutomationId = AutomationIds.Shared.LoadingProgressPopupPage.LoadingMessage;

            var activityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = SharedStyles.AppThemeColor,
            };

            // Visibility is set once here from the constructor arguments, and the setters
            // recompute it later through IsCancelable. With the default empty cancelText, the
            // label starts hidden even when an action is given.
            cancelLabel = new RenritoClickableLabel(cancelText)
            {
                AutomationId = AutomationIds.Shared.LoadingProgressPopupPage.CancelButton,
                TextColor = SharedStyles.AppThemeColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = cancelAction != null && !string.IsNullOrWhiteSpace(cancelText),
                Padding = new Thickness(8, 16, 8, 8)
            };

            cancelLabel.Clicked += Cancel_Clicked;

            grid.Children.Add(activityIndicator, 0, 0);
            grid.Children.Add(loadingMessage, 0, 1);
            grid.Children.Add(cancelLabel, 0, 2);


            Content = new RoundFrame()
            {
                HasShadow = false,
                BackgroundColor = SharedStyles.BackgroundColor,
                Margin = new Thickness(96, 0, 96, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Content = grid
            };
        }

        public string LoadingMessage
        {
            get => loadingMessage.Text;
            // The getter reads the label directly, so reading right after a set can return the old
            // text until the posted update has run.
            set => Device.BeginInvokeOnMainThread(() => loadingMessage.Text = value);
        }

        public Action CancelAction 
        { 
            get => cancelAction; 
            set
            {
                cancelAction = value;
                // The field changes at once, so IsCancelable and Cancel_Clicked see the new action
                // immediately, while the label's visibility follows on the main thread.
                Device.BeginInvokeOnMainThread(() => cancelLabel.IsVisible = IsCancelable);
            } 
        }

        public string CancelText { 
            get => cancelLabel.Text; 
            set
            {
                // The text is written inside the posted block. IsCancelable reads CancelText from
                // the label, so it sees the new text only after this block runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    cancelLabel.Text = value;
                    cancelLabel.IsVisible = IsCancelable;
                });
            }
        }

        /// <summary>
        /// Uses the label's current text, not the constructor argument.
        /// </summary>
        public bool IsCancelable => cancelAction != null && !string.IsNullOrWhiteSpace(CancelText);

        public int PercentComplete { get; set; }

        private void Cancel_Clicked()
        {
            // This check runs again at click time, so a visible label does nothing once the action
            // has been cleared or the text set to whitespace.
            if (IsCancelable)
            {
                cancelAction?.Invoke();
            }
        }

        protected async override System.Threading.Tasks.Task OnAppearingAnimationEndAsync()
        {
            await base.OnAppearingAnimationEndAsync();
        }

        public override System.Threading.Tasks.Task InitializePage()
            => System.Threading.Tasks.Task.CompletedTask;

        public override void CleanUpPage() { }
    }
}
