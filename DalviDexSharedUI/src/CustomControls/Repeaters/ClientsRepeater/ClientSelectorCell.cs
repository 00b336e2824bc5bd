/*
 * Draws one client row as a radio icon next to the bound name, with a divider line underneath. The
 * icon follows IsSelected through ClientRadioImageConverter. A tap, or TapObject from automation,
 * marks this item selected, clears every other item in the parent ClientRepeater with a different
 * ObjectId, and then asks the repeater to raise ItemSelected. When the view, its binding context
 * or its parent is not of the expected type, the handler only logs a warning.
 */
using System;
using System.Globalization;
using SharedCore.Logging;
using SharedUI.Interfaces;
using DalviDex.AssistedLiving.Model;
using Xamarin.Forms;
using SharedResources.Styles;
using static SharedUI.SharedControls;

namespace DalviDexSharedUI.CustomControls.Repeaters.ClientsRepeater
{
    public class ClientSelectorCell : ViewCell, ITappable
    {
        private const string DEBUG_TAG = "ClientSelectorCell";

        /// <summary>
        /// Turns the bool IsSelected into one of two icon sources, green for selected and gray
        /// otherwise; the cast assumes a non-null bool.
        /// </summary>
        public class ClientRadioImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                bool selected = (bool)value;

                if (selected)
                {
                    return
                        LoadIconAsSource("\ue913", SharedStyles.PayDayGreen, 24);

                }
                else
                {
                    return
                        LoadIconAsSource("\ue914", SharedStyles.PidgeonGray, 24);
                }
            }

            /// <summary>
            /// Converting back is not supported, so this converter can only serve a one-way binding
            /// like the image source below.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public ClientSelectorCell()
        {
            StackLayout mainStackLayout = GetStackLayout();
            mainStackLayout.Orientation = StackOrientation.Vertical;
            mainStackLayout.VerticalOptions = LayoutOptions.Center;


            // Main content grid
            Grid topGrid = GetGrid();
            topGrid.HorizontalOptions = LayoutOptions.StartAndExpand;
            topGrid.VerticalOptions = LayoutOptions.Center;
            topGrid.Padding = SharedStyles.GetThickness08();
            topGrid.ColumnSpacing = 0;
            topGrid.RowSpacing = 0;
            topGrid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{Height = new GridLength(100, GridUnitType.Auto)}
            };
            // A fixed 50 unit column for the icon, with the only star column taking the rest of
            // the width for the name.
            topGrid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(50, GridUnitType.Absolute)},
                new ColumnDefinition {Width = new GridLength(100, GridUnitType.Star)}
            };

            // The starting icon is replaced through the IsSelected binding once a ClientItem is
            // the binding context.
            Image iconImage = LoadIconAsImage("\ue914", null, 24);
            iconImage.VerticalOptions = LayoutOptions.Center;
            iconImage.HeightRequest = 32;
            iconImage.SetBinding(Image.SourceProperty,
                new Binding("IsSelected", BindingMode.Default, new ClientRadioImageConverter()));

            Label label = new Label()
            {
                FontSize = SharedStyles.GetFontSize(NamedSize.Default),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, "Name");

            topGrid.Children.Add(iconImage, 0, 0);
            topGrid.Children.Add(label, 1, 0);

            var line = GetLineHorizontal();
            line.VerticalOptions = LayoutOptions.End;

            mainStackLayout.Children.Add(topGrid);
            mainStackLayout.Children.Add(line);

            // The tap is attached to the grid, so the divider line below it does not react to
            // taps.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = new Command(TapRecognizer_Tapped);
            topGrid.GestureRecognizers.Add(tapGestureRecognizer);

            View = mainStackLayout;
            // The automation id comes from the bound item, giving each row an id that includes the
            // client's name.
            topGrid.SetBinding(AutomationIdProperty, "TestAutomationId");
        }

        /// <summary>
        /// Needs the cell's view to be bound to a ClientItem and hosted directly in a
        /// ClientRepeater&lt;ClientSelectorCell&gt;; otherwise it falls through to the warning.
        /// </summary>
        private void TapRecognizer_Tapped()
        {
            if (View is StackLayout clientItemView)
            {
                if (clientItemView.BindingContext is ClientItem clientItem)
                {
                    if (clientItemView.Parent is ClientRepeater<
                            ClientSelectorCell> clientSelector)
                    {
                        if (clientItemView.BindingContext is ClientItem item)
                        {
                            clientItem.IsSelected = true;
                            // Items are matched by ObjectId, so any other item sharing the tapped
                            // client's ObjectId keeps its current selection.
                            foreach (ClientItem client in clientSelector.ItemsSource)
                            {
                                if (clientItem.Item.ObjectId != client.Item.ObjectId)
                                {
                                    client.IsSelected = false;
                                }
                            }

                            clientSelector.OnItemSelectedEvent(clientItemView, item);
                            return;
                        }
                    }
                }
            }

            Logger.Warn(DEBUG_TAG, "Delete failed!");
        }

        /// <summary>
        /// Copies the cell's context onto the root layout before the base call, so the grid and
        /// label bindings resolve against the ClientItem.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Lets automation tap the row without a gesture by running the same selection path.
        /// </summary>
        public void TapObject()
        {
            TapRecognizer_Tapped();
        }
    }
}
