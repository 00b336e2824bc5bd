/*
 * Builds a modal page that adds its own navigation bar to the base page's TopLayout, with a title
 * label and a close button. The constructor subscribes to the app's modal push and pop events.
 * Each handler acts only when the event concerns this page, then calls PagePushed or PagePopped.
 * After a pop, PageCompletedTask reports the value of TaskCompleted, which stays false unless a
 * subclass sets it before the page closes.
 */
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedResources.Styles;
using System;
using Xamarin.Forms;

namespace SharedUI.Pages
{
    public abstract class AbstractRenritoModalPage : AbstractRenritoPage
    {
        const string DEBUG_TAG = nameof(AbstractRenritoModalPage);

        /// <summary>
        /// Reported through PageCompletedTask when the page is popped; it stays false unless a
        /// subclass sets it before the pop.
        /// </summary>
        protected bool TaskCompleted = false;

        public event EventHandler<bool> PageCompletedTask;

        /// <summary>
        /// Both flags apply to this class's own bar and close button. The base constructor is
        /// always given false, false, whatever values are passed here.
        /// </summary>
        protected AbstractRenritoModalPage(bool enableCloseButton = true, bool enableNavigationBar = true) : base(false, false)
        {
            SharedAppUI.Current.ModalPopped += AbstractRenritoPage_ModalPopped;
            SharedAppUI.Current.ModalPushed += AbstractRenritoPage_ModalPushed;

            AllowNavigationBar = true;

            // Modal NavigationBar
            ModalNavigationBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = SharedStyles.NavigationBarBackgroundColor,
                Padding = SharedStyles.GetThickness16(),
                IsVisible = enableNavigationBar
            };

            // Navigation Bar Label
            Label navigationBarLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                FontSize = SharedStyles.GetFontSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Title,
                TextColor = SharedStyles.NavigationBarTextColor,

            };
            // Text = Title above only sets the starting value. This binding, with the page as
            // BindingContext, keeps the label in step when Title changes later.
            navigationBarLabel.SetBinding(Label.TextProperty, nameof(Title));
            navigationBarLabel.BindingContext = this;

            ModalCloseButton = new ImageButton
            {
                AutomationId = AutomationIds.Shared.AbstractRenritoModalPage.ModalBackButton,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = SharedControls.LoadIconAsSource("\uE911", SharedStyles.NavigationBarTextColor),
                IsVisible = enableCloseButton
            };

            ModalCloseButton.Clicked += ModalCloseButton_Clicked;

            ModalNavigationBar.Children.Add(navigationBarLabel);
            ModalNavigationBar.Children.Add(ModalCloseButton);

            TopLayout.Children.Add(ModalNavigationBar);
        }

        /// <summary>
        /// A navigationbar that is displayed at the top of a page, that is used to show a title and a close button.
        /// </summary>
        protected StackLayout ModalNavigationBar { get; set; }

        /// <summary>
        /// The Primary Button used to close the modal page.
        /// </summary>
        protected ImageButton ModalCloseButton { get; set; }

        void AbstractRenritoPage_ModalPushed(object sender, ModalPushedEventArgs e)
        {
            // The app-wide events fire for every modal, so pushes and pops of other pages are
            // ignored.
            if (e.Modal == this)
            {
                Application.Current.ModalPushed -= AbstractRenritoPage_ModalPushed;
                Logger.Debug(DEBUG_TAG, $"Modal {e.Modal} as been pushed!");

                PagePushed();
            }
        }

        void AbstractRenritoPage_ModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (e.Modal == this)
            {
                Application.Current.ModalPopped -= AbstractRenritoPage_ModalPopped;
                Logger.Debug(DEBUG_TAG, $"Modal {e.Modal} as been popped!");

                PagePopped();

                // Raised after PagePopped has run and carries whatever TaskCompleted holds at that
                // moment, so closing with the close button reports false unless the flag was set
                // earlier.
                PageCompletedTask?.Invoke(this, TaskCompleted);
            }
        }

        async void ModalCloseButton_Clicked(object sender, EventArgs e)
        {
            // Pops whichever modal is on top, not this page by reference. The pop handler above
            // then sees the pop and raises PageCompletedTask.
            await SharedAppUI.Current.NavigationService.PopModalAsync();
        }
    }
}
