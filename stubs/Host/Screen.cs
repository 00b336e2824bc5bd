// Stands in for the phone's screen and touch: the page in front (the top popup, else the top modal
// page, else the main page's current page; the flyout while it is open) as text, and the user's
// taps, typing and the back button on it. Every target on the screen gets a number; a target is
// named by that number or by its AutomationId. Runs on the app's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SharedUI.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs.Host
{
    public sealed class Screen
    {
        private readonly List<(Element Element, Action Tap)> targets = new List<(Element, Action)>();

        /// <summary>The page in front and the open dialogs, as text; numbers the targets anew.</summary>
        public Task<string> Show()
        {
            return Device.InvokeOnMainThreadAsync(Describe);
        }

        public Task Tap(string target)
        {
            return Device.InvokeOnMainThreadAsync(() => Find(target).Tap());
        }

        public Task Type(string target, string text)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                if (!(Find(target).Element is InputView input))
                {
                    throw new ArgumentException($"{target} takes no text");
                }
                input.Text = text;
            });
        }

        /// <summary>
        /// The back button: the page in front handles it, else a popup, modal page or the flyout
        /// closes, else the app goes to the back.
        /// </summary>
        public Task Back()
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                {
                    if (!popup.SendBackButtonPressed())
                    {
                        await PopupNavigation.Instance.PopAsync();
                    }
                    return;
                }

                Application application = Application.Current;
                Page modal = application.NavigationProxy.ModalStack.LastOrDefault();
                if (modal != null)
                {
                    if (!modal.SendBackButtonPressed())
                    {
                        await application.NavigationProxy.PopModalAsync();
                    }
                    return;
                }

                // An open flyout closes, as Android's drawer does.
                if (application.MainPage is FlyoutPage flyout && flyout.IsPresented)
                {
                    flyout.IsPresented = false;
                }
                else if (!application.MainPage.SendBackButtonPressed())
                {
                    DalviDexPIAndroid.MainActivity.MoveToBack();
                }
            });
        }

        /// <summary>Opens the flyout menu.</summary>
        public Task Menu()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                if (Application.Current.MainPage is FlyoutPage flyout && flyout.IsGestureEnabled)
                {
                    flyout.IsPresented = true;
                }
            });
        }

        /// <summary>
        /// Answers an open dialog with the button that the answer starts with, named by its whole
        /// text or by its number in show's list; the rest of the answer is the text typed into a prompt.
        /// </summary>
        public static Task Answer(int dialog, string answer)
        {
            HeadlessDialog open = HeadlessDialogs.Pending[dialog - 1];
            string named = open.Buttons.Where(button => answer == button || answer.StartsWith(button + " ")).OrderByDescending(button => button.Length).FirstOrDefault()
                ?? answer.Split(' ')[0];
            string chosen = !open.Buttons.Contains(named) && int.TryParse(named, out int number) && number > 0 && number <= open.Buttons.Count ? open.Buttons[number - 1] : named;
            HeadlessDialogs.Answer(open, chosen, answer.Length > named.Length ? answer.Substring(named.Length + 1) : null);
            return Task.CompletedTask;
        }

        private static Page CurrentPage()
        {
            Page page = PopupNavigation.Instance.PopupStack.LastOrDefault()
                ?? Application.Current?.NavigationProxy.ModalStack.LastOrDefault()
                ?? Application.Current?.MainPage;
            while (true)
            {
                if (page is FlyoutPage flyout)
                {
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                }
                else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                {
                    page = container.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        }

        private string Describe()
        {
            targets.Clear();
            var text = new StringBuilder();
            Page page = CurrentPage();
            if (page == null)
            {
                return "(no app on the screen)";
            }
            text.AppendLine($"== {page.Title} #{page.AutomationId} ==");
            Describe(page, text, false);
            int number = 0;
            foreach (HeadlessDialog dialog in HeadlessDialogs.Pending)
            {
                text.AppendLine($"dialog {++number}: {dialog.Title} - {dialog.Message} {string.Join(" ", dialog.Buttons.Select((button, index) => $"[{index + 1}] \"{button}\""))}");
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>A target by its number in the last show, or by its AutomationId on the screen now.</summary>
        private (Element Element, Action Tap) Find(string target)
        {
            if (!int.TryParse(target, out _))
            {
                Describe();
            }
            return int.TryParse(target, out int number) && number > 0 && number <= targets.Count
                ? targets[number - 1]
                : targets.FirstOrDefault(t => t.Element.AutomationId == target) is var found && found.Element != null
                    ? found
                    : throw new ArgumentException($"No target {target} on the screen (show numbers them)");
        }

        private string AddTarget(Element element, Action tap)
        {
            targets.Add((element, tap));
            string id = string.IsNullOrEmpty(element.AutomationId) ? string.Empty : $" #{element.AutomationId}";
            string disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : string.Empty;
            return $"[{targets.Count}]{id}{disabled}";
        }

        /// <summary>
        /// Writes the element's texts and targets; the labels inside a target are part of its own
        /// line, the targets inside it get lines of their own.
        /// </summary>
        private void Describe(Element element, StringBuilder text, bool insideTarget)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            TapGestureRecognizer recognizer = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            switch (element)
            {
                case Button button:
                    text.AppendLine($"{AddTarget(button, ((IButtonController)button).SendClicked)} button \"{button.Text}\"");
                    return;
                case ImageButton image:
                    text.AppendLine($"{AddTarget(image, ((IButtonController)image).SendClicked)} image button");
                    return;
                case InputView input:
                    text.AppendLine($"{AddTarget(input, () => input.Focus())} entry \"{input.Text}\" ({input.Placeholder})");
                    return;
                case ListView list:
                    var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int row = 0; row < rows.Count; row++)
                    {
                        int tapped = row;
                        Cell cell = rows[row];
                        text.AppendLine($"{AddTarget(cell, () => list.NotifyRowTapped(tapped, cell))} row {Texts(cell)}");
                    }
                    return;
                case ItemsView items when items.ItemsSource != null:
                    foreach (object item in items.ItemsSource)
                    {
                        var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                        var shown = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                        shown.BindingContext = item;
                        text.AppendLine($"item {Texts(shown)}{(string.IsNullOrEmpty(shown.AutomationId) ? string.Empty : " #" + shown.AutomationId)}");
                    }
                    return;
                case ITappable tappable:
                    text.AppendLine($"{AddTarget(element, tappable.TapObject)} {Texts(element)}");
                    insideTarget = true;
                    break;
                case View view when recognizer != null:
                    text.AppendLine($"{AddTarget(view, () => recognizer.SendTapped(view))} {Texts(element)}");
                    insideTarget = true;
                    break;
                case Label label when !insideTarget && !string.IsNullOrWhiteSpace(LabelText(label)):
                    text.AppendLine($"{LabelText(label)}{(string.IsNullOrEmpty(label.AutomationId) ? string.Empty : " #" + label.AutomationId)}");
                    return;
            }

            foreach (Element child in ((IElementController)element).LogicalChildren.ToArray())
            {
                Describe(child, text, insideTarget);
            }
        }

        private static string Texts(Element element)
        {
            var labels = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                {
                    return;
                }
                switch (e)
                {
                    case Label label when !string.IsNullOrWhiteSpace(LabelText(label)):
                        labels.Add(LabelText(label));
                        break;
                    case TextCell cell:
                        labels.Add($"{cell.Text} {cell.Detail}".Trim());
                        break;
                }
                foreach (Element child in ((IElementController)e).LogicalChildren.ToArray())
                {
                    Collect(child);
                }
            }
            Collect(element);
            return $"\"{string.Join(" | ", labels)}\"";
        }

        private static string LabelText(Label label)
        {
            return label.FormattedText?.ToString() ?? label.Text;
        }
    }
}
