/*
 * Builds a tappable tile with an optional icon above a main label and a secondary label, and
 * raises Clicked with an object given at construction. Both public constructors go through the
 * private one, which lays out the content and hooks the tap. The constructor that takes action
 * data also stores it and can fix the height, but its secondary text is always empty. The
 * four-argument constructor leaves the action data null and uses a 32-unit image.
 */
using System;
using SharedResources.Styles;
using SharedUI.Interfaces;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls
{
    /// <summary>
    /// Button of a picture above a text and an optional second, smaller text. A tap raises Clicked
    /// with the button's action data, unless the button is disabled.
    /// </summary>
    public class RenritoImageButton : ContentView, ITappable
    {
        /// <summary>
        /// Only the constructor with an actionData parameter sets this. Buttons built the other way
        /// raise Clicked with null.
        /// </summary>
        private readonly object actionData;

        public event EventHandler<object> Clicked;

        /// <summary>
        /// The secondary text is passed as empty here, so that label is always hidden. imageSize
        /// sets both the width and the height of the picture.
        /// </summary>
        public RenritoImageButton(string text, object actionData, Color color, ImageSource imageSource, double imageSize, double buttonHeight)
            : this(text, string.Empty, color, imageSource, imageSize)
        {
            this.actionData = actionData;

            // A height of 0 leaves the button its natural height.
            if (buttonHeight > 0)
            {
                HeightRequest = buttonHeight;
            }
        }

        public RenritoImageButton(string text, string tertiaryText, Color textColor, ImageSource image)
            : this(text, tertiaryText, textColor, image, 32)
        {
        }

        private RenritoImageButton(string text, string tertiaryText, Color textColor, ImageSource image, double imageSize)
        {
            Padding = SharedStyles.GetThickness08();

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                VerticalOptions = LayoutOptions.Center
            };

            // With a null image no Image is added, so the stack holds only the labels.
            if (image != null)
            {
                layout.Children.Add(new Image
                {
                    Source = image,
                    HeightRequest = imageSize,
                    WidthRequest = imageSize,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center
                });
            }

            // A label whose text is null or empty is still added but hidden, so it takes no space.
            // Its visibility is set only here, so changing the text later does not show it.
            layout.Children.Add(new Label
            {
                Text = text,
                TextColor = textColor,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = !string.IsNullOrEmpty(text)
            });

            layout.Children.Add(new Label
            {
                Text = tertiaryText,
                TextColor = SharedStyles.SecondaryTextColor,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = !string.IsNullOrEmpty(tertiaryText)
            });

            Content = layout;

            var tapRecognizer = new TapGestureRecognizer();
            // Taps go through TapObject, the same method ITappable exposes, so a direct call to
            // TapObject gets the same enabled check.
            tapRecognizer.Tapped += (sender, e) => TapObject();
            GestureRecognizers.Add(tapRecognizer);
        }

        public void TapObject()
        {
            // A disabled button takes the tap without raising Clicked.
            if (IsEnabled)
            {
                Clicked?.Invoke(this, actionData);
            }
        }
    }
}
