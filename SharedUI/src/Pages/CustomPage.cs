/*
 * Content page carrying two tab icons, one for the selected state and one for the unselected
 * state, which CustomTabbedPage swaps as the selection changes.
 */
using Xamarin.Forms;

namespace SharedUI.Pages
{
    public class CustomPage : ContentPage
    {
        private ImageSource unfocusedIconImageSource;

        public ImageSource FocusedIconImageSource { get; set; }

        public ImageSource UnfocusedIconImageSource
        {
            get
            {
                return this.unfocusedIconImageSource;
            }
            set
            {
                this.unfocusedIconImageSource = value;

                // An icon is filled in only when none is set, so the first unfocused icon becomes
                // the starting tab icon.
                if (this.IconImageSource == null)
                {
                    this.IconImageSource = this.unfocusedIconImageSource;
                }
            }
        }
    }
}
