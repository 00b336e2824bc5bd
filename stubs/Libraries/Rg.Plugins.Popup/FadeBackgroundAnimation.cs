// Stands in for Rg.Plugins.Popup's FadeBackgroundAnimation (Rg.Plugins.Popup.Animations.Base,
// with the durations, easings and offset of its BaseAnimation): fades the popup's background
// colour in when it appears and out when it goes.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class FadeBackgroundAnimation : IPopupAnimation
    {
        Color backgroundColor;

        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public virtual void Preparing(View content, PopupPage page)
        {
            if (page.BackgroundImageSource == null)
            {
                backgroundColor = page.BackgroundColor;
                page.BackgroundColor = GetColor(0);
            }
        }

        public virtual void Disposing(View content, PopupPage page)
        {
            if (page.BackgroundImageSource == null)
            {
                page.BackgroundColor = backgroundColor;
            }
        }

        public virtual Task Appearing(View content, PopupPage page)
        {
            if (page.BackgroundImageSource == null)
            {
                return Fade(page, 0, backgroundColor.A, DurationIn);
            }

            return Task.CompletedTask;
        }

        public virtual Task Disappearing(View content, PopupPage page)
        {
            if (page.BackgroundImageSource == null)
            {
                backgroundColor = page.BackgroundColor;
                return Fade(page, backgroundColor.A, 0, DurationOut);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The distance from the resting place to just above the page, for sliding the content.
        /// </summary>
        protected virtual int GetTopOffset(View content, Page page)
        {
            return (int)(content.Height + page.Height) / 2;
        }

        Task Fade(PopupPage page, double from, double to, uint length)
        {
            var faded = new TaskCompletionSource<bool>();
            page.Animate("backgroundFade", alpha => page.BackgroundColor = GetColor(alpha), from, to,
                length: length, finished: (value, cancelled) => faded.TrySetResult(true));
            return faded.Task;
        }

        Color GetColor(double alpha)
        {
            return new Color(backgroundColor.R, backgroundColor.G, backgroundColor.B, alpha);
        }
    }
}
