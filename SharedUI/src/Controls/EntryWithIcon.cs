/*
 * Builds a framed text field with a fixed look. The constructor lays out a one-row grid with a
 * 24-unit icon column and a star-sized entry column. The entry's Focused and Unfocused events both
 * go to one handler, which swaps the icons and the border colour. The wrapper properties pass
 * straight through to the inner entry, so callers never reach it directly.
 */
using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// Framed entry with an icon in front. While the entry has focus the focused icon and the
    /// focused border colour are shown. AutomationId, Placeholder, IsPassword and Text belong to
    /// the inner entry.
    /// </summary>
    public class EntryWithIcon : Frame
    {
        private readonly CustomEntry entry;
        private readonly Image icon;
        private readonly Image focusedIcon;
        /// <summary>
        /// Border colour used only while the entry has focus; the unfocused colour is always
        /// SilverTsunami.
        /// </summary>
        private readonly Color focusedColor;

        public EntryWithIcon(ImageSource iconResource, ImageSource focusedIconResource, Color focusedColor)
        {
            this.focusedColor = focusedColor;
            HeightRequest = 48;
            BackgroundColor = SharedStyles.SnowWhite;
            Margin = new Thickness(16, 8, 16, 8);
            BorderColor = SharedStyles.SilverTsunami;
            HasShadow = false;
            Padding = new Thickness(8, 4, 8, 4);

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 4,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(24, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
            };

            // Both icons share cell (0,0); only one of them is visible at a time.
            icon = SharedControls.LoadIconAsImage(iconResource);
            grid.Children.Add(icon, 0, 0);

            focusedIcon = SharedControls.LoadIconAsImage(focusedIconResource);
            // Starts hidden so the unfocused icon shows first, matching the initial SilverTsunami
            // border.
            focusedIcon.IsVisible = false;
            grid.Children.Add(focusedIcon, 0, 0);

            entry = new CustomEntry
            {
                Text = string.Empty,
                BackgroundColor = Color.Transparent,
                TextColor = SharedStyles.PrimaryTextColor,
            };
            // Both events share one handler, which reads IsFocused from the event args instead of
            // keeping its own focus state.
            entry.Focused += Entry_FocusedChanged;
            entry.Unfocused += Entry_FocusedChanged;
            grid.Children.Add(entry, 1, 0);

            Content = grid;
        }

        /// <summary>
        /// Hides the frame's own AutomationId with new, so the id is set on the inner entry; code
        /// that holds this control as a Frame or Element still reads and writes the frame's value.
        /// </summary>
        public new string AutomationId
        {
            get => entry.AutomationId;
            set => entry.AutomationId = value;
        }

        public string Placeholder
        {
            get => entry.Placeholder;
            set => entry.Placeholder = value;
        }

        public bool IsPassword
        {
            get => entry.IsPassword;
            set => entry.IsPassword = value;
        }

        public string Text
        {
            get => entry.Text;
            set => entry.Text = value;
        }

        private void Entry_FocusedChanged(object sender, FocusEventArgs e)
        {
            icon.IsVisible = !e.IsFocused;
            focusedIcon.IsVisible = e.IsFocused;
            // When focus is lost, the border returns to SilverTsunami, the same colour the
            // constructor sets.
            BorderColor = e.IsFocused ? focusedColor : SharedStyles.SilverTsunami;
        }
    }
}
