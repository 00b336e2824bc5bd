/*
 * Adapts the shared flyout page for this app by applying its theme colour and navigation-bar
 * colour after the base constructor has run.
 */
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Controls;
using SharedUI.Pages;
using Xamarin.Forms;

namespace DalviDexPIUI.Pages.Flyout
{
    public class PIFlyoutPage : SharedFlyoutPage
    {
        public PIFlyoutPage(Page flyoutMenu, AbstractRenritoPage initialDetailPage) : base(flyoutMenu, initialDetailPage)
        {
            // The cast throws InvalidCastException unless Detail is a NavigationPage at this
            // point.
            SharedStyles.AppThemeColor = SharedStyles.RenritoBlue;
            ((NavigationPage) Detail).BarBackgroundColor = SharedStyles.NavigationBarBackgroundColor;
        }
    }
}
