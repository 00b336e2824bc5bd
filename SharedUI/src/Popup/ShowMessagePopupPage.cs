/*
 * Shows a modal message box with a large title, an optional image, a scrollable message and a
 * single close button, laid out in a four-row grid inside a frame. Three constructors take a plain
 * or formatted title and message. The formatted versions chain to the plain-string constructor
 * with empty strings to build the layout, then put their FormattedString on the labels. Pressing
 * the button calls PopPopupAsync on the main thread and then sets WaitForPageToPop. Background
 * taps do not close the popup.
 */
using System;
using SharedResources.AutomationIds;
using Xamarin.Forms;
using SharedResources.Styles;
using SharedUI.Controls.Buttons;
using SharedUI.Pages;

namespace SharedUI.Popup
{
    public class ShowMessagePopupPage : AbstractPopupPage
    {
        readonly Label titleLabel;
        readonly Label messageLabel;

        /// <summary>
        /// The chained constructor builds the whole page with empty text. The formatted title and
        /// message are assigned afterwards, so they replace that empty text.
        /// </summary>
        public ShowMessagePopupPage(FormattedString messageTitle, FormattedString messageText, string buttonText, ImageSource image = null)
            : this(string.Empty, string.Empty, buttonText, image)
        {
            titleLabel.FormattedText = messageTitle;
            messageLabel.FormattedText = messageText;
        }

        /// <summary>
        /// The title stays plain text, and only the message is swapped for the formatted string
        /// after the shared layout exists.
        /// </summary>
        public ShowMessagePopupPage(string messageTitle, FormattedString messageText, string buttonText, ImageSource image = null)
            : this(messageTitle, string.Empty, buttonText, image)
        {
            messageLabel.FormattedText = messageText;
        }

        public ShowMessagePopupPage(string messageTitle, string messageText, string buttonText, ImageSource image = null)
        {
            CloseWhenBackgroundIsClicked = false;
            Animation = new UserAnimation();

            var grid = SharedControls.GetMainGrid();
            grid.Margin = new Thickness(0, 16, 0, 16);
            grid.RowSpacing = 16;
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.VerticalOptions = LayoutOptions.Center;
            grid.BackgroundColor = Color.Transparent;

            // Rows: title, optional image, message and button. Only the message row is star-sized,
            // and the other three size to their content.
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
                    Height = new GridLength(1, GridUnitType.Star)
                },
                new RowDefinition
                {
                    Height = new GridLength(0, GridUnitType.Auto)
                }
            };

            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    Width = new GridLength(100, GridUnitType.Star)
                }
            };

            titleLabel = SharedControls.GetLabel(messageTitle, fontSize: NamedSize.Large, textColor: SharedStyles.PrimaryTextColor);
            titleLabel.Margin = new Thickness(16, 0, 16, 0);

            grid.Children.Add(titleLabel, 0, 0);

            // Without an image nothing is placed in row 1, so that auto-sized row stays empty.
            if (image != null)
            {
                // With AspectFill at a fixed height of 116, the image fills the full width and is
                // cropped where its proportions differ.
                var messageImage = new Image
                {
                    HeightRequest = 116,
                    Source = image,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 0, 0, 0),
                    Aspect = Aspect.AspectFill
                };
                grid.Children.Add(messageImage, 0, 1);
            }


            messageLabel = SharedControls.GetLabel(messageText, textColor: SharedStyles.PrimaryTextColor);
            messageLabel.Margin = new Thickness(16, 0, 16, 0);

            // Wrapping the label lets a message taller than its row be scrolled.
            var scrollView = new ScrollView
            {
                Content = messageLabel
            };

            grid.Children.Add(scrollView, 0, 2);

            var closeButton = new RenritoButton
            {
                Text = buttonText,
                TextColor = SharedStyles.PrimaryTextColorLight,
                BackgroundColor = SharedStyles.BlueMonday,
                Margin = new Thickness(16, 0, 16, 16),
                AutomationId = AutomationIds.Shared.ShowMessagePopupPage.CloseButton
            };

            closeButton.Clicked += CloseButton_Clicked;

            grid.Children.Add(closeButton, 0, 3);

            var frame = SharedControls.GetFrame(grid);
            frame.Margin = new Thickness(32, 32, 32, 32);
            frame.HorizontalOptions = LayoutOptions.FillAndExpand;
            frame.VerticalOptions = LayoutOptions.Center;

            Content = frame;
        }

        void CloseButton_Clicked(object sender, EventArgs e)
        {
            // The pop is awaited before WaitForPageToPop is set, so anything released by that
            // signal runs only after PopPopupAsync has completed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await SharedAppUI.Current.NavigationService.PopPopupAsync(true);
                WaitForPageToPop.Set();
            });
        }

        protected override async System.Threading.Tasks.Task OnAppearingAnimationEndAsync()
        {
            await base.OnAppearingAnimationEndAsync();
        }

        public override System.Threading.Tasks.Task InitializePage()
            => System.Threading.Tasks.Task.CompletedTask;

        public override void CleanUpPage() { }
    }
}
