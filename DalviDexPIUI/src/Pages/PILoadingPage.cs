/*
 * An empty page that shows only the shared background image, with the back button and navigation
 * bar hidden and an automation id set; it holds no content or logic.
 */
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedUI;
using Xamarin.Forms;
using DalviDexPIUI.Appearance;

namespace DalviDexPIUI.Pages
{
    public class PILoadingPage:Page
    {
        public PILoadingPage()
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundImageSource = SharedControls.LoadImageSource(SharedResources.Images.SharedImages.BackgroundImage);
            AutomationId = AutomationIds.PI.DigitalKeyManagement.LoadingPage.PageId;
        }
    }
}
