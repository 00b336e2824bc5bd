// Stands in for Rg.Plugins.Popup's PopupNavigation (Rg.Plugins.Popup.Services) and its
// implementation: one popup stack for the app. A popup joins the stack at once when pushed; its
// showing (appearing, animation) and its removal run on the main thread, as on the phone, where
// the Android platform puts the popup's view over the activity's window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly Lazy<IPopupNavigation> instance = new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());

        public static IPopupNavigation Instance => instance.Value;
    }

    /// <summary>
    /// Only Pushed and Popped are raised here. The plugin's navigation also has Pushing and Popping
    /// events, which fire before a popup is shown or removed; this stub neither declares nor raises
    /// them.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        readonly object locker = new object();
        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (locker)
            {
                if (popupStack.Contains(page))
                {
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                }

                popupStack.Add(page);

                var task = InvokeOnMainThread(async () =>
                {
                    if (animate)
                    {
                        page.PreparingAnimation();
                        Show(page);
                        await page.AppearingAnimation();
                    }
                    else
                    {
                        Show(page);
                    }

                    page.AppearingTransactionTask = null;
                    Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
                });

                page.AppearingTransactionTask = task;
                return task;
            }
        }

        public Task PopAsync(bool animate = true)
        {
            lock (locker)
            {
                if (popupStack.Count == 0)
                {
                    throw new InvalidOperationException("No Page in PopupStack");
                }

                return RemovePageAsync(popupStack.Last(), animate);
            }
        }

        public Task PopAllAsync(bool animate = true)
        {
            lock (locker)
            {
                if (popupStack.Count == 0)
                {
                    throw new InvalidOperationException("No Page in PopupStack");
                }

                return Task.WhenAll(popupStack.ToList().Select(page => RemovePageAsync(page, animate)));
            }
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            lock (locker)
            {
                if (page == null)
                {
                    throw new InvalidOperationException("Page cannot be null");
                }

                if (!popupStack.Contains(page))
                {
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                }

                if (page.DisappearingTransactionTask != null)
                {
                    return page.DisappearingTransactionTask;
                }

                var task = InvokeOnMainThread(async () =>
                {
                    if (page.AppearingTransactionTask != null)
                    {
                        await page.AppearingTransactionTask;
                    }

                    lock (locker)
                    {
                        if (!popupStack.Contains(page))
                        {
                            return;
                        }
                    }

                    if (animate)
                    {
                        await page.DisappearingAnimation();
                    }

                    Hide(page);

                    if (animate)
                    {
                        page.DisposingAnimation();
                    }

                    lock (locker)
                    {
                        popupStack.Remove(page);
                        page.DisappearingTransactionTask = null;
                    }

                    Popped?.Invoke(this, new PopupNavigationEventArgs(page));
                });

                page.DisappearingTransactionTask = task;
                return task;
            }
        }

        /// <summary>
        /// The platform's part: the popup hangs off the app's main page and appears.
        /// </summary>
        static void Show(PopupPage page)
        {
            page.Parent = Application.Current?.MainPage;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        static void Hide(PopupPage page)
        {
            page.SendDisappearing();
            page.IsPlatformEnabled = false;
            page.Parent = null;
        }

        static Task InvokeOnMainThread(Func<Task> action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });

            return done.Task;
        }
    }
}
