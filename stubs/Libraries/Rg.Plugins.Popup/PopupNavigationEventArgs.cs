// Stands in for Rg.Plugins.Popup's PopupNavigationEventArgs (Rg.Plugins.Popup.Events): the popup
// that PopupNavigation has pushed or popped.
using System;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page)
        {
            Page = page;
        }

        public PopupPage Page { get; }
    }
}
