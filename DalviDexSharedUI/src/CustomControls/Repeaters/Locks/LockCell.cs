/*
 * Builds a vertical list row for a LockItem with a title and two secondary lines, each bound by
 * property name. Text and visibility are bound separately, so a secondary line is shown or hidden
 * by the item's Show flags and not by whether its text is empty.
 */
using SharedResources.Styles;
using SharedUI;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls.Repeaters.Locks
{
    /// <summary>
    /// Row of one LockItem: its title, then the description and the extra line when they have
    /// text.
    /// </summary>
    public class LockCell : ViewCell
    {
        public LockCell()
        {
            var layout = SharedControls.GetStackLayout();
            layout.Padding = SharedStyles.GetThickness16();
            layout.Spacing = 4;
            layout.BackgroundColor = SharedStyles.BackgroundColor;

            var titleLabel = SharedControls.GetLabel(string.Empty, NamedSize.Medium);
            titleLabel.SetBinding(Label.TextProperty, nameof(LockItem.Title));

            var descriptionLabel = SharedControls.GetLabel(string.Empty, NamedSize.Small, 0, SharedStyles.SecondaryTextColor);
            descriptionLabel.SetBinding(Label.TextProperty, nameof(LockItem.Description));
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(LockItem.ShowDescription));

            var extraInformationLabel = SharedControls.GetLabel(string.Empty, NamedSize.Small, 0, SharedStyles.SecondaryTextColor);
            extraInformationLabel.SetBinding(Label.TextProperty, nameof(LockItem.ExtraInformation));
            extraInformationLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(LockItem.ShowExtraInformation));

            layout.Children.Add(titleLabel);
            layout.Children.Add(descriptionLabel);
            layout.Children.Add(extraInformationLabel);
            // The automation id comes from the item, so each row gets its own id for UI tests.
            layout.SetBinding(Element.AutomationIdProperty, nameof(LockItem.TestAutomationId));

            View = layout;
        }

        protected override void OnBindingContextChanged()
        {
            // The cell's context is pushed to its layout so that the bindings above resolve
            // against the LockItem.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
