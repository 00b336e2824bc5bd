/*
 * Tabbed page that places the tab bar at the bottom on Android. On every tab change, it gives each
 * CustomPage child its unfocused icon and then gives the newly selected child its focused icon.
 */
namespace SharedUI.Pages
{
    using SharedResources.Styles;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    public class CustomTabbedPage : Xamarin.Forms.TabbedPage
    {
        public Color TabFocusedTextColor { get; set; } = SharedStyles.RenritoBlue;

        public Color TabUnfocusedTextColor { get; set; } = SharedStyles.PidgeonGray;

        public CustomTabbedPage()
            : base()
        {
            this.CurrentPageChanged += this.CustomTabbedPage_CurrentPageChanged;

            // On Android we position the tab bar on the bottom as conventional is for Android applications
            this.On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
        }

        private void CustomTabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            // All children are reset first, so the previously selected tab loses its focused icon;
            // children without an unfocused icon keep whatever they already show.
            foreach (Page page in this.Children)
            {
                if (page is CustomPage customPage)
                {
                    if (customPage.UnfocusedIconImageSource != null)
                    {
                        page.IconImageSource = customPage.UnfocusedIconImageSource;
                    }
                }
            }

            if (this.CurrentPage is CustomPage currentCustomPage)
            {
                if (currentCustomPage.FocusedIconImageSource != null)
                {
                    // A current page without a focused icon keeps the unfocused icon just
                    // assigned.
                    this.CurrentPage.IconImageSource = currentCustomPage.FocusedIconImageSource;
                }
            }
        }
    }
}
