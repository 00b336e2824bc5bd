/*
 * Shows a Slider beside a Label that reads value/maximum in whole numbers, and re-raises the
 * slider's ValueChanged to subscribers of this control. The properties pass straight through to
 * the slider or the label.
 */
using System;
using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.Controls
{
    public class SliderWithText : StackLayout
    {

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        private readonly Slider slider;
        private readonly Label label;

        public SliderWithText()
        {
            Orientation = StackOrientation.Horizontal;
            Padding = SharedStyles.GetThickness08();
            BackgroundColor = SharedStyles.BackgroundColor;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            label = new Label { TextColor = SharedStyles.PrimaryTextColor };

            slider = new Slider
            { 
                MinimumTrackColor = SharedStyles.RenritoBlue,
                MaximumTrackColor = SharedStyles.PidgeonGray,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Refreshes the label on every value change, truncating toward zero, e.g. 7.9 of 10
            // shows 7/10. The event is forwarded with the inner Slider as sender, not this
            // control.
            slider.ValueChanged += (sender, e) =>
            {
                label.Text = $"{(int)e.NewValue}/{(int)slider.Maximum}";
                ValueChanged?.Invoke(sender, e);
            };

            Children.Add(slider);
            Children.Add(label);
        }

        /// <summary>
        /// The label is set directly because assigning Value raises ValueChanged only when the
        /// value changes. For example, current 0 matches the default and would leave the label
        /// empty.
        /// </summary>
        public SliderWithText(double min, double max, double current) : this()
        {
            slider.Maximum = max;
            slider.Minimum = min;
            slider.Value = current;
            label.Text = $"{(int)current}/{(int)max}";
        }

        /// <summary>
        /// Overwrites the label only until the next value change replaces it with value/maximum.
        /// </summary>
        public string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public double Value
        {
            get
            {
                return slider.Value;
            }
            set
            {
                slider.Value = value;
            }
        }

        public double Maximum
        {
            get
            {
                return slider.Maximum;
            }
            set
            {
                slider.Maximum = value;
            }
        }

        public double Minimum
        {
            get
            {
                return slider.Minimum;
            }
            set
            {
                slider.Minimum = value;
            }
        }

        /// <summary>
        /// Hides the inherited AutomationId and forwards to the slider; through a base-type
        /// reference the container's own AutomationId is used instead.
        /// </summary>
        public string AutomationId
        {
            get
            {
                return slider.AutomationId;
            }
            set
            {
                slider.AutomationId = value;
            }
        }
    }
}
