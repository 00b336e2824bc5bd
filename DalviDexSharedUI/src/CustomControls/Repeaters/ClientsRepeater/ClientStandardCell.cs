/*
 * Builds a horizontal list row for a ClientItem in which every part is bound by property name. The
 * parts are the name label, seven device icons that are shown or hidden by the item's Has flags, a
 * battery icon whose picture comes through BatteryStatusImageConverter, and a message icon. The
 * cell hands its binding context to the layout so that all these bindings resolve against the
 * item.
 */
using SharedResources.Styles;
using SharedUI;
using Xamarin.Forms;
using DalviDexSharedUI.CustomControls.BindingConverters;

namespace DalviDexSharedUI.CustomControls.Repeaters.ClientsRepeater
{
    /// <summary>
    /// List row of one ClientItem: the client's name, then an icon for each kind of device the
    /// client has, the battery warning and the message icon.
    /// </summary>
    public class ClientStandardCell : ViewCell
    {
        public ClientStandardCell()
        {
            var layout = SharedControls.GetStackLayout();
            layout.Orientation = StackOrientation.Horizontal;
            layout.Padding = SharedStyles.GetThickness16();
            layout.Spacing = 8;
            layout.BackgroundColor = SharedStyles.BackgroundColor;

            var nameLabel = SharedControls.GetLabel(string.Empty, NamedSize.Medium);
            // FillAndExpand lets the name take the spare width, which pushes the icons after it to
            // the end of the row.
            nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            nameLabel.VerticalOptions = LayoutOptions.Center;
            nameLabel.SetBinding(Label.TextProperty, nameof(ClientItem.Name));

            layout.Children.Add(SharedControls.LoadIconAsImage("\ue908"));
            layout.Children.Add(nameLabel);
            // The order of these adds is the left-to-right order of the icons on screen.
            layout.Children.Add(GetDeviceIcon("\ue905", nameof(ClientItem.HasLock)));
            layout.Children.Add(GetDeviceIcon("\ue903", nameof(ClientItem.HasKeysafe)));
            layout.Children.Add(GetDeviceIcon("\ue907", nameof(ClientItem.HasMedicalCabinet)));
            layout.Children.Add(GetDeviceIcon("\ue92c", nameof(ClientItem.HasLocation)));
            layout.Children.Add(GetDeviceIcon("\ue904", nameof(ClientItem.HasNfc)));
            layout.Children.Add(GetDeviceIcon("\ue901", nameof(ClientItem.HasBluetoothButton)));
            layout.Children.Add(GetDeviceIcon("\ue906", nameof(ClientItem.HasQRCode)));

            var batteryIcon = new Image { HeightRequest = 24, WidthRequest = 24 };
            // The converter gives null for a value that is not a BatteryStatus, which leaves the
            // image empty. Visibility is bound separately to ShowBatteryStatus, so the icon can be
            // hidden even when a status is set.
            batteryIcon.SetBinding(Image.SourceProperty, new Binding(nameof(ClientItem.WorstLockBatteryStatus), BindingMode.Default, new BatteryStatusImageConverter(SharedStyles.TomatoRed)));
            batteryIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(ClientItem.ShowBatteryStatus));
            batteryIcon.SetBinding(Element.AutomationIdProperty, nameof(ClientItem.BatteryStatusIconTestAutomationId));
            layout.Children.Add(batteryIcon);

            // The message icon is built like a device icon but also gets its own automation id
            // binding.
            var messageIcon = GetDeviceIcon("\ue946", nameof(ClientItem.HasMessages));
            messageIcon.SetBinding(Element.AutomationIdProperty, nameof(ClientItem.ClientMessageIconTestAutomationId));
            layout.Children.Add(messageIcon);

            layout.SetBinding(Element.AutomationIdProperty, nameof(ClientItem.TestAutomationId));

            View = layout;
        }

        private static Image GetDeviceIcon(string icon, string visibleWhen)
        {
            // Device icons use no colour and are 20 units, smaller than the 24-unit battery icon.
            var image = SharedControls.LoadIconAsImage(icon, null, 20);
            image.SetBinding(VisualElement.IsVisibleProperty, visibleWhen);
            return image;
        }

        protected override void OnBindingContextChanged()
        {
            // Copying the context to View makes the bindings set up in the constructor resolve
            // against the new ClientItem.
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }
}
