/*
 * Builds a bordered input made of an icon and four numeric fields of up to four digits each, which
 * together form one dash-separated code. Each field's TextChanged handler trims it to four
 * characters and moves focus forward when it fills or back when it empties, so typing and deleting
 * flow across the fields. A shared focus handler swaps between two stacked icons and recolors the
 * border whenever a field gains or loses focus. RegistrationCode joins the four fields into one
 * string and splits a string back into them.
 */
using SharedCore.Logging;
using SharedResources.Styles;
using System;
using Xamarin.Forms;

namespace SharedUI.Controls
{
    public class RegistrationCodeEntry : Frame
    {
        private const string DEBUG_TAG = nameof(RegistrationCodeEntry);

        /// <summary>
        /// The four fields sit left to right in grid columns 1 to 4, and their handlers refer to
        /// each other by these names to pass focus along.
        /// </summary>
        private readonly CustomEntry regCodeEdit1 = null;
        private readonly CustomEntry regCodeEdit2 = null;
        private readonly CustomEntry regCodeEdit3 = null;
        private readonly CustomEntry regCodeEdit4 = null;
        /// <summary>
        /// Both icons share one grid cell and exactly one is visible at a time: the plain icon at
        /// start, then whichever the focus handler last chose.
        /// </summary>
        private readonly Image icon = null;
        private readonly Image focusedIcon = null;
        /// <summary>
        /// Border color used while a field is focused; on losing focus the border returns to
        /// SilverTsunami.
        /// </summary>
        private readonly Color focusedColor;


        public RegistrationCodeEntry(ImageSource iconResource, ImageSource focusedIconResource, Color focusedColor)
        {
            this.focusedColor = focusedColor;
            HeightRequest = 48;
            BackgroundColor = SharedStyles.SnowWhite;
            Margin = new Thickness(16, 8, 16, 8);
            Padding = SharedStyles.GetThicknessNone();
            BorderColor = SharedStyles.SilverTsunami;
            HasShadow = false;
            // Replaces the earlier Padding assignment in this constructor, so this is the value
            // that takes effect.
            Padding = new Thickness(8, 4, 8, 4);

            // Column 0 is a fixed 24-unit slot for the icon, and the four star columns split the
            // remaining width equally among the fields.
            var grid = new Grid()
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
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
            };

            icon = SharedControls.LoadIconAsImage(iconResource);
            icon.HorizontalOptions = LayoutOptions.Center;
            grid.Children.Add(icon, 0, 0);

            focusedIcon = SharedControls.LoadIconAsImage(focusedIconResource);
            focusedIcon.HorizontalOptions = LayoutOptions.Center;
            focusedIcon.IsVisible = false;
            grid.Children.Add(focusedIcon, 0, 0);

            // Besides MaxLength, the TextChanged handlers also trim any text longer than four
            // characters.
            regCodeEdit1 = new CustomEntry
            {
                Text = string.Empty,
                BackgroundColor = Color.Transparent,
                TextColor = SharedStyles.PrimaryTextColor,
                Placeholder = "xxxx",
                Keyboard = Keyboard.Numeric,
                MaxLength = 4
            };

            regCodeEdit2 = new CustomEntry
            {
                Text = string.Empty,
                BackgroundColor = Color.Transparent,
                TextColor = SharedStyles.PrimaryTextColor,
                Placeholder = "xxxx",
                Keyboard = Keyboard.Numeric,
                MaxLength = 4
            };

            regCodeEdit3 = new CustomEntry
            {
                Text = string.Empty,
                BackgroundColor = Color.Transparent,
                TextColor = SharedStyles.PrimaryTextColor,
                Placeholder = "xxxx",
                Keyboard = Keyboard.Numeric,
                MaxLength = 4
            };

            regCodeEdit4 = new CustomEntry
            {
                Text = string.Empty,
                BackgroundColor = Color.Transparent,
                TextColor = SharedStyles.PrimaryTextColor,
                Placeholder = "xxxx",
                Keyboard = Keyboard.Numeric,
                MaxLength = 4
            };

            // Each field has its own TextChanged handler because the neighbors it focuses differ.
            // All four share one handler for both Focused and Unfocused, which tells the two apart
            // by IsFocused.
            regCodeEdit1.TextChanged += RegCodeEdit1_TextChanged;
            regCodeEdit1.Focused += Entry_FocusedChanged;
            regCodeEdit1.Unfocused += Entry_FocusedChanged;

            regCodeEdit2.TextChanged += RegCodeEdit2_TextChanged;
            regCodeEdit2.Focused += Entry_FocusedChanged;
            regCodeEdit2.Unfocused += Entry_FocusedChanged;

            regCodeEdit3.TextChanged += RegCodeEdit3_TextChanged;
            regCodeEdit3.Focused += Entry_FocusedChanged;
            regCodeEdit3.Unfocused += Entry_FocusedChanged;

            regCodeEdit4.TextChanged += RegCodeEdit4_TextChanged;
            regCodeEdit4.Focused += Entry_FocusedChanged;
            regCodeEdit4.Unfocused += Entry_FocusedChanged;

            grid.Children.Add(regCodeEdit1, 1, 0);
            grid.Children.Add(regCodeEdit2, 2, 0);
            grid.Children.Add(regCodeEdit3, 3, 0);
            grid.Children.Add(regCodeEdit4, 4, 0);

            Content = grid;
        }

        public string RegistrationCode
        {
            // Joins the fields with dashes even when some are empty, e.g. fields 1234, 5678,
            // empty, empty give 1234-5678--.
            get
            {
                return string.Format("{0}-{1}-{2}-{3}",
                    regCodeEdit1.Text,
                    regCodeEdit2.Text,
                    regCodeEdit3.Text,
                    regCodeEdit4.Text);
            }
            set
            {
                // Each assignment that changes a field runs its TextChanged handler, so setting a
                // code can move focus between fields as parts fill or empty.
                try
                {
                    // Parts past the fourth are ignored. With fewer parts the indexing throws once
                    // they run out, e.g. 1234-5678 fills fields 1 and 2 and leaves 3 and 4 as they
                    // were. A null value throws on Split. Both cases are caught and logged, not
                    // rethrown.
                    var codes = value.Split('-');
                    regCodeEdit1.Text = codes[0];
                    regCodeEdit2.Text = codes[1];
                    regCodeEdit3.Text = codes[2];
                    regCodeEdit4.Text = codes[3];
                }
                catch (Exception e)
                {
                    Logger.Error(DEBUG_TAG, $"Invalid registration code format: {value}", e);
                }
            }
        }

        /// <summary>
        /// Last field: when it becomes empty, focus moves back to the third field with a selection
        /// length equal to that field's text length. There is no field after it to move forward to.
        /// </summary>
        private void RegCodeEdit4_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry.Text.Length > 4)
            {
                // Setting Text raises TextChanged again, so this handler reruns with the trimmed
                // text before this call continues, e.g. pasting 123456 reruns with 1234.
                entry.Text = entry.Text.Remove(4);
            }
            if (entry.Text.Length == 0)
            {
                regCodeEdit3.Focus();
                regCodeEdit3.SelectionLength = regCodeEdit3.Text.Length;
            }
        }

        /// <summary>
        /// Middle fields move forward on reaching four characters and back when emptied, so
        /// backspacing through a field hops to the previous one.
        /// </summary>
        private void RegCodeEdit3_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry.Text.Length > 4)
            {
                entry.Text = entry.Text.Remove(4);
            }
            if (entry.Text.Length >= 4)
            {
                regCodeEdit4.Focus();
                regCodeEdit4.SelectionLength = regCodeEdit4.Text.Length;
            }
            if (entry.Text.Length == 0)
            {
                regCodeEdit2.Focus();
                regCodeEdit2.SelectionLength = regCodeEdit2.Text.Length;
            }
        }

        private void RegCodeEdit2_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry.Text.Length > 4)
            {
                entry.Text = entry.Text.Remove(4);
            }
            if (entry.Text.Length >= 4)
            {
                regCodeEdit3.Focus();
                regCodeEdit3.SelectionLength = regCodeEdit3.Text.Length;
            }
            if (entry.Text.Length == 0)
            {
                regCodeEdit1.Focus();
                regCodeEdit1.SelectionLength = regCodeEdit1.Text.Length;
            }
        }

        /// <summary>
        /// First field only moves forward; emptying it keeps focus here because there is no earlier
        /// field.
        /// </summary>
        private void RegCodeEdit1_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry.Text.Length > 4)
            {
                entry.Text = entry.Text.Remove(4);
            }
            if (entry.Text.Length >= 4)
            {
                regCodeEdit2.Focus();
                regCodeEdit2.SelectionLength = regCodeEdit2.Text.Length;
            }
        }

        /// <summary>
        /// A hop between fields raises Unfocused on one field and Focused on another, so the icon
        /// and border show whichever of the two events ran last.
        /// </summary>
        private void Entry_FocusedChanged(object sender, FocusEventArgs e)
        {
            if (e.IsFocused)
            {
                icon.IsVisible = false;
                focusedIcon.IsVisible = true;
                BorderColor = focusedColor;
            }
            else
            {
                icon.IsVisible = true;
                focusedIcon.IsVisible = false;
                BorderColor = SharedStyles.SilverTsunami;
            }
        }

    }
}
