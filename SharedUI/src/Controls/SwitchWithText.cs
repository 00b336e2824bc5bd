/*
 * Pairs a Switch with a Label in a horizontal row; a tap anywhere on the row, or a TapObject call,
 * flips the switch. Every change to the switch state, whether from the user, a tap or the
 * IsToggled setter, is re-raised as Toggled with this control as sender.
 */
using SharedResources.Styles;
using SharedUI.Interfaces;
using System;
using Xamarin.Forms;

namespace SharedUI.Controls
{
    public class SwitchWithText : StackLayout, ITappable
    {
        public event EventHandler<ToggledEventArgs> Toggled;

        private readonly Switch toggleSwitch;
        private readonly Label switchLabel;

        public SwitchWithText()
        {
            Orientation = StackOrientation.Horizontal;
            Padding = SharedStyles.GetThickness08();
            BackgroundColor = SharedStyles.BackgroundColor;

            toggleSwitch = new Switch();
            toggleSwitch.Toggled += (sender, e) =>
            {
                Toggled?.Invoke(this, e);
            };
            switchLabel = new Label()
            {
                TextColor = SharedStyles.PrimaryTextColor,
                VerticalTextAlignment = TextAlignment.Center,
            };
            var tap = new TapGestureRecognizer();
            // Flipping IsToggled fires the inner switch's Toggled, which the handler above
            // forwards, so row taps reach subscribers the same way as direct switch taps.
            tap.Tapped += (object sender, EventArgs e) => { toggleSwitch.IsToggled = !toggleSwitch.IsToggled; };
            GestureRecognizers.Add(tap);

            Children.Add(toggleSwitch);
            Children.Add(switchLabel);
        }

        public SwitchWithText(string text) : this()
        {
            switchLabel.Text = text;
        }

        /// <summary>
        /// Runs the text constructor, and through it the parameterless one, before setting the
        /// state. No outside subscriber exists yet, so a true initial state raises Toggled to no
        /// one.
        /// </summary>
        public SwitchWithText(string text, bool switchInitialState) : this(text)
        {
            toggleSwitch.IsToggled = switchInitialState;
        }

        public string Text
        {
            get
            {
                return switchLabel.Text;
            }
            set
            {
                switchLabel.Text = value;
            }
        }

        public bool IsToggled
        {
            get
            {
                return toggleSwitch.IsToggled;
            }
            set
            {
                toggleSwitch.IsToggled = value;
            }
        }

        /// <summary>
        /// Hides the inherited AutomationId and forwards to the inner switch rather than the row; a
        /// base-type reference reaches the row's own AutomationId.
        /// </summary>
        public string AutomationId
        {
            get
            {
                return toggleSwitch.AutomationId;
            }
            set
            {
                toggleSwitch.AutomationId = value;
            }
        }


        public void TapObject()
        {
            IsToggled = !IsToggled;
        }
    }
}
