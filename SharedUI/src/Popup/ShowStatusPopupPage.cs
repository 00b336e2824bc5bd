/*
 * Shows a short confirmation popup with a centered header and a success icon, which closes itself.
 * A one-shot timer starts only once the appearing animation ends and fires after autoCloseAfter
 * milliseconds (3000 by default). Its handler moves to the main thread. If the page is still in
 * the navigation service's popup stack, it pops the page when it is on top, otherwise removes it
 * by reference, then sets WaitForPageToPop. If the page is already gone, nothing happens and the
 * signal is not set.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using SharedResources.AutomationIds;
using SharedResources.Images;
using SharedResources.Styles;
using SharedUI.Controls;
using SharedUI.Pages;
using Xamarin.Forms;

namespace SharedUI.Popup
{
    public class ShowStatusPopupPage : AbstractPopupPage
    {
        readonly System.Timers.Timer autoCloseTimer;

        public ShowStatusPopupPage(string headerText, int autoCloseAfter = 3000)
        {
            AutomationId = AutomationIds.Shared.ShowStatusPopupPage.Page;
            CloseWhenBackgroundIsClicked = false;
            Animation = new UserAnimation();

            var grid = GetInformationScreen(headerText);

            var frame = SharedControls.GetFrame(grid);
            frame.Margin = new Thickness(96, 0, 96, 0);
            frame.HorizontalOptions = LayoutOptions.FillAndExpand;
            frame.VerticalOptions = LayoutOptions.Center;

            // AutoReset false makes the timer fire once. System.Timers.Timer raises Elapsed on a
            // thread-pool thread, so the handler dispatches to the main thread.
            autoCloseTimer = new System.Timers.Timer(autoCloseAfter)
            {
                AutoReset = false
            };

            autoCloseTimer.Elapsed += AutoCloseTimer_Elapsed;

            Content = frame;

        }

        private void AutoCloseTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (SharedAppUI.Current.NavigationService.PopupStack.Contains(this))
                {
                    // If another popup has been pushed above this one, a pop would close that
                    // popup, so this page is removed by reference instead.
                    if(SharedAppUI.Current.NavigationService.PopupStack.LastOrDefault() == this)
                    {
                        await SharedAppUI.Current.NavigationService.PopPopupAsync(true);
                    }
                    else
                    {
                        await SharedAppUI.Current.NavigationService.RemovePopupPageAsync(this, true);
                    }

                    WaitForPageToPop.Set();
                }
            });
        }

        /// <summary>
        /// Two auto rows: the header label on top and the success icon below it.
        /// </summary>
        private Grid GetInformationScreen(string headerText)
        {
            var grid = SharedControls.GetMainGrid();
            grid.Margin = SharedStyles.GetThickness16(true, true, true, true);
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.VerticalOptions = LayoutOptions.Center;
            grid.BackgroundColor = Color.Transparent;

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
            };

            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    Width = new GridLength(100, GridUnitType.Star)
                }
            };


            var label = SharedControls.GetLabelCenter(headerText);

            var okImage = SharedControls.LoadImage(SharedImages.SuccessIcon);

            grid.Children.Add(label, 0, 0);
            grid.Children.Add(okImage, 0, 1);

            return grid;
        }

        protected async override System.Threading.Tasks.Task OnAppearingAnimationEndAsync()
        {
            await base.OnAppearingAnimationEndAsync();
            // Starting the timer here means the countdown begins after the page has appeared, so
            // the animation does not eat into the display time.
            autoCloseTimer.Start();
        }

        public override System.Threading.Tasks.Task InitializePage()
            => System.Threading.Tasks.Task.CompletedTask;

        public override void CleanUpPage() { }
    }
}
