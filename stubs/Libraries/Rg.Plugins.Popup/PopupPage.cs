// Stands in for Rg.Plugins.Popup's PopupPage (Rg.Plugins.Popup.Pages): a page shown above the
// app's pages through PopupNavigation, with its appearing animation and whether a tap on its
// background closes it.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public PopupPage()
        {
            BackgroundColor = Color.FromHex("#80000000");
        }

        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public IPopupAnimation Animation { get; set; }

        internal Task AppearingTransactionTask { get; set; }

        internal Task DisappearingTransactionTask { get; set; }

        protected virtual Task OnAppearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        internal void PreparingAnimation()
        {
            Animation?.Preparing(Content, this);
        }

        internal void DisposingAnimation()
        {
            Animation?.Disposing(Content, this);
        }

        internal async Task AppearingAnimation()
        {
            if (Animation != null)
            {
                await Animation.Appearing(Content, this);
            }

            // The popup has appeared: a removal from here on, its own from this hook too, no
            // longer waits for the push.
            AppearingTransactionTask = null;
            await OnAppearingAnimationEndAsync();
        }

        internal async Task DisappearingAnimation()
        {
            if (Animation != null)
            {
                await Animation.Disappearing(Content, this);
            }
        }
    }
}
