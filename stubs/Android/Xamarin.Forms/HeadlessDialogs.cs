// Stands in for PopupManager of Forms' Android platform, which shows the alerts, action sheets and
// prompts that pages send (Page.DisplayAlert, DisplayActionSheet, DisplayPromptAsync) as Android
// dialogs: here the open dialogs are kept in a list that a host program or a test reads and
// answers, and the answer goes back to the page as a tap on the dialog's button would.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessDialogs
    {
        static readonly object subscriber = new object();
        static readonly List<HeadlessDialog> pending = new List<HeadlessDialog>();

        /// <summary>
        /// The dialogs open now, the oldest first.
        /// </summary>
        public static IReadOnlyList<HeadlessDialog> Pending
        {
            get
            {
                lock (pending)
                {
                    return pending.ToArray();
                }
            }
        }

        /// <summary>
        /// Taps one of the dialog's buttons: an alert answers true for its accept button and false
        /// for its cancel button, an action sheet answers the tapped button, and a prompt answers
        /// the text typed into its entry (its initial value when text is null) for its accept
        /// button and null for its cancel button. The dialog closes at once; the answer reaches
        /// the page on the main thread.
        /// </summary>
        public static void Answer(HeadlessDialog dialog, string button, string text = null)
        {
            if (!dialog.Buttons.Contains(button))
            {
                throw new ArgumentException($"The dialog \"{dialog.Title}\" has no button \"{button}\".", nameof(button));
            }

            lock (pending)
            {
                if (!pending.Remove(dialog))
                {
                    throw new InvalidOperationException($"The dialog \"{dialog.Title}\" is not open.");
                }
            }

            Device.BeginInvokeOnMainThread(() => dialog.SetResult(button, text));
        }

        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, arguments) =>
                Show(new HeadlessDialog(arguments.Title, arguments.Message, new[] { arguments.Accept, arguments.Cancel },
                    (button, text) => arguments.SetResult(button == arguments.Accept))));

            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, arguments) =>
                Show(new HeadlessDialog(arguments.Title, null, arguments.Buttons.Concat(new[] { arguments.Destruction, arguments.Cancel }),
                    (button, text) => arguments.SetResult(button))));

            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, arguments) =>
                Show(new HeadlessDialog(arguments.Title, arguments.Message, new[] { arguments.Accept, arguments.Cancel },
                    (button, text) => arguments.SetResult(button == arguments.Accept ? text ?? arguments.InitialValue : null))));
        }

        /// <summary>
        /// The dialogs of an app's window go with it when another app is loaded.
        /// </summary>
        internal static void Clear()
        {
            lock (pending)
            {
                pending.Clear();
            }
        }

        static void Show(HeadlessDialog dialog)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lock (pending)
                {
                    pending.Add(dialog);
                }
            });
        }
    }

    /// <summary>
    /// An open dialog: its title, its message (none for an action sheet) and the buttons it can
    /// be answered with (an alert's or prompt's accept and cancel buttons; an action sheet's
    /// options, then its destruction and cancel buttons).
    /// </summary>
    public sealed class HeadlessDialog
    {
        readonly Action<string, string> setResult;

        internal HeadlessDialog(string title, string message, IEnumerable<string> buttons, Action<string, string> setResult)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(button => button != null).ToArray();
            this.setResult = setResult;
        }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        internal void SetResult(string button, string text)
        {
            setResult(button, text);
        }
    }
}
