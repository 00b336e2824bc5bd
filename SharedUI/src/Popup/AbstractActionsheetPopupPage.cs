/*
 * Provides a bottom-aligned action sheet popup: a rounded frame with an optional header and
 * description above a scrollable list of segments of type T, with a separate cancel button beneath
 * it. Subclasses add segments through AddSegment and remove them through ClearSegments, and both
 * raise a change notification for Count. Cancelling raises Canceling, either from the cancel
 * button or from a background tap. The button also starts removing the popup through the
 * navigation service. CleanUpPage clears the segments and detaches all Canceling subscribers.
 */
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI.Controls;
using SharedUI.Controls.Buttons;
using SharedUI.Controls.InformationSegments;
using SharedUI.Pages;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SharedUI.PopUp
{
    public abstract class AbstractActionsheetPopupPage<T> : AbstractPopupPage where T : ActionsheetSegment
    {
        const string DEBUG_TAG = nameof(AbstractActionsheetPopupPage<T>);

        public event EventHandler Canceling;

        /// <summary>
        /// Holds the segments. It is protected so subclasses can walk its children to detach their
        /// handlers before clearing. The 1-unit spacing leaves gaps over its grey background
        /// between segments.
        /// </summary>
        protected readonly StackLayout actionsheetSegmentLayout;

        /// <summary>
        /// Set on the first qualifying background tap so Canceling fires only once from that path;
        /// the cancel button does not set it.
        /// </summary>
        bool hasBeenCancelled;

        readonly Label headerLabel, descriptionLabel;

        protected AbstractActionsheetPopupPage(string header = "", string description = "")
        {
            AutomationId = AutomationIds.Shared.ActionsheetPopupPage.Page;
            CloseWhenBackgroundIsClicked = true;

            // The header and description labels start hidden when their text is null or empty, so
            // a sheet without them shows no blank bands. The Header and Description setters keep
            // the same rule.
            headerLabel = new Label
            {
                BackgroundColor = SharedStyles.BackgroundGrayColor,
                Padding = new Thickness(16, 0, 16, 8),
                Text = header,
                TextColor = SharedStyles.PrimaryTextColor,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = !string.IsNullOrEmpty(header),
                AutomationId = AutomationIds.Shared.ActionsheetPopupPage.Header
            };

            descriptionLabel = new Label
            {
                BackgroundColor = SharedStyles.BackgroundGrayColor,
                Padding = new Thickness(16, 0, 16, 8),
                Text = description,
                TextColor = SharedStyles.SecondaryTextColor,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = !string.IsNullOrEmpty(description),
                AutomationId = AutomationIds.Shared.ActionsheetPopupPage.Description
            };

            actionsheetSegmentLayout = new StackLayout
            {
                BackgroundColor = SharedStyles.ClayGrey,
                Spacing = 1
            };

            // IsClippedToBounds makes the 16-unit corner radius also clip the labels and the
            // scroll view inside the frame.
            Frame segmentFrame = new Frame
            {
                Padding = 0,
                CornerRadius = 16,
                BackgroundColor = SharedStyles.BackgroundGrayColor,
                IsClippedToBounds = true,
                Content = new StackLayout
                {
                    Padding = new Thickness(0, 16),
                    Spacing = 0,
                    Children =
                    {
                        headerLabel,
                        descriptionLabel,
                        SharedControls.GetSpacerMicro(SharedStyles.ClayGrey),
                        new ScrollView
                        {
                            Content = actionsheetSegmentLayout
                        },
                        SharedControls.GetSpacerMicro(SharedStyles.ClayGrey)
                    }
                }
            };

            RenritoButton cancelButton = new RenritoButton
            {
                Text = SharedResource.ButtonCancel,
                BackgroundColor = SharedStyles.BackgroundGrayColor,
                AutomationId = AutomationIds.Shared.ActionsheetPopupPage.Cancel,
                Command = new Command(() =>
                {
                    // Canceling is raised before the removal starts, and the removal task is not
                    // awaited here.
                    Canceling?.Invoke(this, new EventArgs());

                    SharedAppUI.Current.NavigationService.RemovePopupPageAsync(this, true).ForgetOrThrow();
                })
            };

            Content = new StackLayout
            {
                Margin = 16,
                Spacing = 8,
                VerticalOptions = LayoutOptions.End,
                Children =
                {
                    segmentFrame,
                    cancelButton
                }
            };
        }

        public String Header
        {
            get => headerLabel.Text;
            set
            {
                // Does nothing when the text is unchanged. Otherwise visibility is updated too, so
                // setting null or an empty string hides the label.
                if (headerLabel.Text != value)
                {
                    headerLabel.IsVisible = !string.IsNullOrEmpty(value);
                    headerLabel.Text = value;
                    // With no argument the notification uses the caller's name, Header.
                    OnPropertyChanged();
                }
            }
        }

        public string Description
        {
            get => descriptionLabel.Text;
            set
            {
                // Same rule as Header: an unchanged value raises no notification, and an empty
                // value hides the label.
                if (descriptionLabel.Text != value)
                {
                    descriptionLabel.IsVisible = !string.IsNullOrEmpty(value);
                    descriptionLabel.Text = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Counts every child of the segment layout. AddSegment and ClearSegments are the only code
        /// shown that changes those children.
        /// </summary>
        public int Count => actionsheetSegmentLayout.Children.Count;

        public virtual void AddSegment(T segment)
        {
            actionsheetSegmentLayout.Children.Add(segment);

            // Count is computed, so bindings only update through this explicit notification.
            OnPropertyChanged(nameof(Count));
        }

        public virtual void ClearSegments()
        {
            actionsheetSegmentLayout.Children.Clear();

            OnPropertyChanged(nameof(Count));
        }

        public override Task InitializePage()
        {
            Logger.Info(DEBUG_TAG, "Page is initializing");

            return Task.CompletedTask;
        }

        public override void CleanUpPage()
        {
            // Called through the virtual method so subclass overrides also detach their segment
            // handlers.
            ClearSegments();
            // Drops all Canceling subscribers, including any handler a subclass attached to
            // itself.
            Canceling = null;
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Cast<T> throws InvalidCastException if any child is not a T. For segments with the
            // texts "Edit" and "Delete" the result is "Edit, Delete"; with no segments it is an
            // empty string.
            stringBuilder.AppendJoin(", ", actionsheetSegmentLayout.Children.Cast<T>().Select(segment => segment.Information.Text));

            return stringBuilder.ToString();
        }

        protected Task PopThisActionsheet()
        {
            // Same removal call as the cancel button, returned as a task so it can be awaited or
            // attached to a segment's tap.
            return SharedAppUI.Current.NavigationService.RemovePopupPageAsync(this, true);
        }

        protected override bool OnBackgroundClicked()
        {
            // Canceling is raised only when the base handler returns true, and only on the first
            // such tap; every later tap returns false.
            if (base.OnBackgroundClicked() 
                && hasBeenCancelled == false)
            {
                hasBeenCancelled = true;
                Canceling?.Invoke(this, new EventArgs());

                return true;
            }

            return false;
        }
    }
}
