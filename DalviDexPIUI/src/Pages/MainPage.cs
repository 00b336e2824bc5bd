/*
 * Builds a fixed home screen: the app icon and name at the top, a logo pushed to the bottom, and a
 * footer whose text is bound to the view model's StatusText. The page owns one MainPageViewModel
 * and uses it as its BindingContext. OnAppearing asks it to check the overlay permission, and
 * CleanUpPage disposes it.
 */
using SharedCore.Logging;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Controls;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using DalviDexPIUI.ViewModels;

namespace DalviDexPIUI.Pages
{
    /// <summary>
    /// DalviDex DigitalKey page
    /// </summary>
    public class MainPage : AbstractDalviDexPIBasePage
    {
        private const string DEBUG_TAG = nameof(MainPage);

        /// <summary>
        /// Created with the page and never replaced, so after CleanUpPage the page still holds the
        /// disposed instance.
        /// </summary>
        public MainPageViewModel ViewModel { get; } = new MainPageViewModel();

        public MainPage() : base(enableBackButton: false, enableNavigationBar: true)
        {
            PageTitle = "Renrito PI";

            AutomationId = SharedResources.AutomationIds.AutomationIds.PI.DigitalKeyManagement.MainPage.PageId;

            IconImageSource = SharedControls.LoadIconAsSource("\uE91E", SharedStyles.AppThemeColor, 24);
            BackgroundImageSource = SharedControls.LoadImageSource(SharedResources.Images.SharedImages.BackgroundImage);

            Content = CreateLayout();

            // Set after the layout is built; the footer's binding resolves once this context is
            // assigned.
            BindingContext = ViewModel;
        }

        private Layout CreateLayout()
        {
            BackgroundImageSource = SharedControls.LoadImageSource(SharedResources.Images.SharedImages.BackgroundImage);

            StackLayout stackLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = SharedStyles.GetThickness48(true, true, true, true),
                Spacing = 48
            };

            Image image = DalviDexPIUI.Appearance.DalviDexPIImages.PIIconRounded.LoadImage2(128, 128);
            Label label = new Label
            {
                Margin = SharedStyles.GetThickness08(true, true, true, true),
                HorizontalTextAlignment = TextAlignment.Center,

                Text = SharedResources.Resources.SharedResource.AppNamePI,

                TextColor = SharedStyles.PidgeonGray,
                FontSize = SharedStyles.GetFontSize(NamedSize.Title)
            };
            StackLayout stackLayout2 = new StackLayout();
            stackLayout2.Children.Add(image);
            stackLayout2.Children.Add(label);

            Image logoImage = SharedResources.Images.SharedImages.RenritoRenvetecLogo.LoadImage2();
            logoImage.HorizontalOptions = LayoutOptions.Center;
            // EndAndExpand gives the spare vertical space to the area above the logo, which keeps
            // the logo and the footer at the bottom.
            logoImage.VerticalOptions = LayoutOptions.EndAndExpand;

            Label footerLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = SharedStyles.PidgeonGray,
                FontSize = SharedStyles.GetFontSize(NamedSize.Medium)
            };

            // "StatusText" is looked up on the BindingContext, which is the MainPageViewModel set
            // in the constructor.
            footerLabel.SetBinding(Label.TextProperty, "StatusText");

            stackLayout.Children.Add(stackLayout2);
            stackLayout.Children.Add(logoImage);
            stackLayout.Children.Add(footerLabel);

            return stackLayout;
        }

        #region AbstractBasePageImplementation

        public override Task InitializePage()
        {
            Logger.Info(DEBUG_TAG, "Page is initializing", nameof(InitializePage));
            // There is nothing to load, so an already-completed task is returned.
            return Task.CompletedTask;
        }

        public override void CleanUpPage()
        {
            ViewModel.Dispose();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The flyout gesture is enabled only after the permission check completes.
            await ViewModel.CheckForOverlayPermission();
            PIUI.Current.FlyoutPage.IsGestureEnabled = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #endregion
    }
}
