/*
 * Builds a two-row, two-column grid around a caller-supplied image and a text label, placed either
 * stacked (image above text) or side by side. The constructor sizes both views and lays them out
 * itself. The HasVerticalLayout bindable property repeats the same layout in its change callback,
 * so a later change to the property clears and rebuilds the children.
 */
using SharedResources.Styles;
using Xamarin.Forms;


namespace SharedUI.Controls.Buttons
{
    public class ImageButtonWithInformation : CommandGridLayout
    {
        #region .ctor

        public ImageButtonWithInformation(Image image, string information, bool hasVerticalLayout = false)
        {
            BackgroundColor = SharedStyles.BackgroundColor;
            VerticalOptions = LayoutOptions.Center;
            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
            };

            // Columns split the width 1.2 to 1, so in the side-by-side layout a 220-unit content
            // area gives the image column 120 and the label column 100.
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition() {Width = new GridLength(1.2, GridUnitType.Star)},
                new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
            };

            // The caller's Image instance is kept, and its vertical options, height request and,
            // below, horizontal options are overwritten.
            Image = image;
            Image.VerticalOptions = LayoutOptions.Center;
            Image.HeightRequest = 30;

            Information = new Label
            {
                Text = information,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = SharedStyles.PrimaryTextColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30
            };

            // Image and Information must exist before this assignment, because setting true
            // differs from the default false and fires the change callback, which uses both.
            // Setting false fires nothing, so the layout code below is still needed.
            HasVerticalLayout = hasVerticalLayout;
            Children.Clear();
            if (HasVerticalLayout)
            {
                Padding = new Thickness(16, 16);
                Image.HorizontalOptions = LayoutOptions.CenterAndExpand;
                Information.HorizontalOptions = LayoutOptions.CenterAndExpand;
                // Grid spans have exclusive ends: (0, 2, 0, 1) covers columns 0 and 1 in row 0, so
                // the image spans the full width above the label.
                Children.Add(Image, 0, 2, 0, 1);
                Children.Add(Information, 0, 2, 1, 2);
            }
            else
            {
                Padding = new Thickness(16, 8);
                Image.HorizontalOptions = LayoutOptions.End;
                Information.HorizontalOptions = LayoutOptions.Start;
                // The image fills column 0 across both rows and the label fills column 1, so each
                // is centered over the whole height.
                Children.Add(Image, 0, 1, 0, 2);
                Children.Add(Information, 1, 2, 0, 2);
            }
        }

        #endregion


        #region Properties

        public Image Image { get; }

        public Label Information { get; }

        public bool HasVerticalLayout
        {
            get { return (bool)GetValue(HasVerticalLayoutProperty); }
            set { SetValue(HasVerticalLayoutProperty, value); }
        }

        #endregion


        #region Dependency property

        public static readonly BindableProperty HasVerticalLayoutProperty =
            BindableProperty.Create(nameof(HasVerticalLayout), typeof(bool), typeof(ImageButtonWithInformation), false,
                BindingMode.OneWay, propertyChanged: OnHasVerticalLayoutPropertyChanged);

        /// <summary>
        /// Runs only when the value actually changes. It clears the children and re-adds the same
        /// two views with the padding and alignment of the new orientation, matching the
        /// constructor's two branches.
        /// </summary>
        private static void OnHasVerticalLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ImageButtonWithInformation imageButton)
            {
                bool isVertical = (bool)newValue;
                imageButton.Children.Clear();

                if (isVertical)
                {
                    imageButton.Padding = new Thickness(16, 16);
                    imageButton.Image.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    imageButton.Information.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    imageButton.Children.Add(imageButton.Image, 0, 2, 0, 1);
                    imageButton.Children.Add(imageButton.Information, 0, 2, 1, 2);
                }
                else
                {
                    imageButton.Padding = new Thickness(16, 8);
                    imageButton.Image.HorizontalOptions = LayoutOptions.End;
                    imageButton.Information.HorizontalOptions = LayoutOptions.Start;
                    imageButton.Children.Add(imageButton.Image, 0, 1, 0, 2);
                    imageButton.Children.Add(imageButton.Information, 1, 2, 0, 2);
                }
                
            }
        }

        #endregion
    }
}
