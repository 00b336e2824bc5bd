/*
 * Popup animation that slides the content in from an offset to its resting position while the base
 * class fades the background, then slides it back out on close. Preparing records the content's
 * resting TranslationY and hides the page. Appearing moves the content to the offset before
 * showing the page, and Disposing restores both. Because these calls share the stored position,
 * the calls for one appearance must run in order on the same instance.
 */
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SharedUI.Popup
{
    public class UserAnimation : FadeBackgroundAnimation
    {
        // Required information for the animation.
        double _defaultTranslationY;

        public UserAnimation()
        {
            // Both directions last 300 ms. Cubic out eases the content into place on entry, and
            // cubic in accelerates it away on exit.
            DurationIn = DurationOut = 300;

            EasingIn = Easing.CubicOut;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(View content, PopupPage page)
        {
            // Stuff that happens before.
            base.Preparing(content, page);
            // The page stays hidden until Appearing has moved the content to its start offset, so
            // the content is not first drawn at its resting position.
            page.IsVisible = false;

            if (content == null)
                return;

            _defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            // Stuff that happens after.
            base.Disposing(content, page);
            page.IsVisible = true;

            if (content == null)
                return;

            content.TranslationY = _defaultTranslationY;
        }

        public override async Task Appearing(View content, PopupPage page)
        {
            var appearingAnimation = new System.Collections.Generic.List<Task>
            {
                base.Appearing(content, page)
            };

            if (content != null)
            {
                var yOffset = GetTopOffset(content, page);

                content.TranslationY = yOffset;
                appearingAnimation.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn, EasingIn));
            }

            // The page is shown only after TranslationY holds the offset, and then the slide and
            // the base fade run together.
            page.IsVisible = true;
            await Task.WhenAll(appearingAnimation);
        }

        public override async Task Disappearing(View content, PopupPage page)
        {
            var disappearingAnimation = new System.Collections.Generic.List<Task>
            {
                base.Disappearing(content, page)
            };

            if (content != null)
            {
                // Captures the resting position again in case TranslationY changed while the popup
                // was open, so Disposing restores the current value.
                _defaultTranslationY = content.TranslationY;
                var yOffset = GetTopOffset(content, page);

                disappearingAnimation.Add(content.TranslateTo(content.TranslationX, yOffset, DurationOut, EasingOut));
            }

            await Task.WhenAll(disappearingAnimation);
        }
    }
}
