/*
 * Builds a list cell around one DeviceControlTemplate and binds its labels, images, visibility
 * flags, automation ids, grid column definitions and spans to DeviceControlItem properties by
 * name. Taps on the unlock, lock, arrival and departure buttons go to the enclosing
 * DeviceControlRepeater together with the item the cell currently shows. Each handler finds that
 * repeater and item by walking up the parent chain at click time; if the chain does not match, it
 * only logs a warning. OnBindingContextChanged copies the cell's item onto the template, and the
 * bindings and click lookups both read from it there. Two converters turn LockWakeUpType into the
 * wake-up icon and text.
 */
using System;
using System.Globalization;
using SharedCore.Logging;
using SharedResources.Styles;
using SharedResources.Resources;
using SharedUI;
using SharedUI.Controls.Repeaters;
using Xamarin.Forms;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDexSharedUI.CustomControls.BindingConverters;

namespace DalviDexSharedUI.CustomControls.Repeaters.DeviceControlRepeater
{
    /// <summary>
    /// All bindings are string paths resolved at run time against the bound DeviceControlItem.
    /// nameof only checks that the property exists when compiling, so a property that exists but
    /// raises no change notification will not update the view after the first bind.
    /// </summary>
    public class DeviceControlCell : ViewCell
    {
        /// <summary>
        /// Tag passed to Logger.Warn when a button tap cannot be routed to the repeater.
        /// </summary>
        const string DEBUG_TAG = nameof(DeviceControlCell);

        /// <summary>
        /// Runs once per cell. The template, its handlers and its bindings are built here, and the
        /// item is supplied later through BindingContext.
        /// </summary>
        public DeviceControlCell()
        {
            DeviceControlTemplate template = new DeviceControlTemplate();
            // The handlers capture no item. They read it from the template's binding context on
            // each click, so a cell rebound to another item forwards the current one.
            template.UnlockButton.Clicked += UnlockButton_Clicked;
            template.LockButton.Clicked += LockButton_Clicked;
            template.ArrivalButton.Clicked += ArrivalButton_Clicked;
            template.DepartureButton.Clicked += DepartureButton_Clicked;

            // Automation ids are bound per item, so each row's buttons can be told apart even
            // though every cell uses the same template.
            template.UnlockButton.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.UnlockButtonTestAutomationId));
            template.LockButton.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.LockButtonTestAutomationId));
            template.ArrivalButton.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.ArriveButtonTestAutomationId));
            template.DepartureButton.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.DepartureButtonTestAutomationId));

            // Devices Lock name/identification header
            template.HeaderLabel.SetBinding(Label.TextProperty, nameof(DeviceControlItem.Header));
            template.HeaderLabel.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.HeaderTestAutomationId));

            // Lock description
            template.DescriptionLabel.SetBinding(Label.TextProperty, nameof(DeviceControlItem.Description));
            template.DescriptionLabel.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.DescriptionTestAutomationId));

            // Visibility
            template.HeaderLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.HeaderVisible));
            template.DescriptionLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.DescriptionVisible));
            template.HeaderLine.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.HeaderLineVisible));

            // Visibility and automation id come from two separate item properties, so the battery
            // row can be hidden without affecting its id.
            template.BatteryStatusLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.ShowBatteryStatus));
            template.BatteryStatusLayout.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.ShowBatteryStatusTestAutomationId));

            // Battery status image.
            template.BatteryStatusImage.SetBinding(Image.SourceProperty, new Binding(nameof(DeviceControlItem.LastKnownBatteryStatus), BindingMode.Default, new BatteryStatusImageConverter(SharedStyles.SnowWhite)));

            // Battery status text.
            template.BatteryStatusLabel.SetBinding(Label.TextProperty, new Binding(nameof(DeviceControlItem.LastKnownBatteryStatus), BindingMode.Default, new BatteryStatusTextConverter(BatteryStatusTextConverter.TextMode.Lock)));

            // The device wake-up information container
            template.WakeUpLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.ShowWakeUpInformation));
            template.WakeUpLayout.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.WakeUpTestAutomationId));

            // The device wake-up information label
            template.WakeUpLabel.SetBinding(Label.TextProperty, new Binding(nameof(DeviceControlItem.WakeUpType), BindingMode.Default, new WakeUpTypeTextConverter()));

            // The device wake-up information image
            template.WakeUpImage.SetBinding(Image.SourceProperty, new Binding(nameof(DeviceControlItem.WakeUpType), BindingMode.Default, new WakeUpTypeImageConverter()));

            // The device lift handle reminder notice before locking container
            template.LiftHandleBeforeLockingLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.ShowLiftDoorHandleBeforeLockingInformation));
            template.LiftHandleBeforeLockingLayout.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.LiftHandleBeforeLockingTestAutomationId));

            // Controls and their visibility (and 'enabled' properties)
            template.UnlockButton.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.UnlockButtonVisible));
            // All four buttons bind IsEnabled to the same item flag, so one false value disables
            // unlock, lock, arrival and departure together.
            template.UnlockButton.SetBinding(RenritoImageButton.IsEnabledProperty, nameof(DeviceControlItem.IsEnabled));
            template.LockButton.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.LockButtonVisible));
            template.LockButton.SetBinding(RenritoImageButton.IsEnabledProperty, nameof(DeviceControlItem.IsEnabled));

            // Client check-in/check-out controls and their visibility
            template.ArrivalButton.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.AllowArrivalRegistration));
            template.ArrivalButton.SetBinding(RenritoImageButton.IsEnabledProperty, nameof(DeviceControlItem.IsEnabled));
            template.DepartureButton.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.AllowDepartureRegistration));
            template.DepartureButton.SetBinding(RenritoImageButton.IsEnabledProperty, nameof(DeviceControlItem.IsEnabled));

            // Set the columns for all the possible buttons
            template.LayoutClientLockButtons.SetBinding(Grid.ColumnDefinitionsProperty, new Binding(nameof(DeviceControlItem.LockControlColumnDefinitions)));
            // Column definitions come from the item, so the number and width of button columns can
            // differ from row to row. The spans bound below must fit within these columns, or the
            // buttons overlap or are clipped.
            template.RegisterButtonsLayout.SetBinding(Grid.ColumnDefinitionsProperty, new Binding(nameof(DeviceControlItem.RegistrationColumnDefinitions)));

            // Set the column spans based on available spaces
            template.ArrivalButton.SetBinding(Grid.ColumnSpanProperty, nameof(DeviceControlItem.ArrivalRegistrationButtonSpan));
            template.DepartureButton.SetBinding(Grid.ColumnSpanProperty, nameof(DeviceControlItem.DepartureRegistrationButtonSpan));
            template.UnlockButton.SetBinding(Grid.ColumnSpanProperty, nameof(DeviceControlItem.UnlockButtonSpan));
            template.LockButton.SetBinding(Grid.ColumnSpanProperty, nameof(DeviceControlItem.LockButtonSpan));

            // Lock/Unlock and check-in/check-out controls and their visibility.
            template.RegisterButtonsLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(DeviceControlItem.RegistrationButtonsLayoutVisible));

            // The template becomes the cell's view only after every binding is set up; the root
            // automation id binding is then applied to it.
            View = template;

            // Test automation.
            View.SetBinding(AutomationIdProperty, nameof(DeviceControlItem.TestAutomationId));
        }

        /// <summary>
        /// Forwards the tap only when the button's direct parent is a Grid, that Grid's direct
        /// parent is the DeviceControlTemplate, the template's parent is the DeviceControlRepeater,
        /// and the template's binding context is a DeviceControlItem. If another layout is placed
        /// between any of these, or the item is not yet bound, the tap is dropped with a warning.
        /// </summary>
        void UnlockButton_Clicked(object sender, object data)
        {
            if (sender is RenritoImageButton unlockButton && unlockButton.Parent is Grid lockDeviceButtonGrid && lockDeviceButtonGrid.Parent is DeviceControlTemplate deviceControlTemplate && deviceControlTemplate.Parent is DeviceControlRepeater deviceControlRepeater && deviceControlTemplate.BindingContext is DeviceControlItem deviceControlItem)
            {
                // Returns right after forwarding so that the warning below is logged only when the
                // lookup chain fails.
                deviceControlRepeater.OnUnlockEvent(deviceControlTemplate, deviceControlItem);
                return;
            }
            Logger.Warn(DEBUG_TAG, "Tapping unlock button failed!");
        }

        /// <summary>
        /// Uses the same parent-chain lookup as the unlock handler but calls OnLockEvent; the same
        /// layout rules apply.
        /// </summary>
        void LockButton_Clicked(object sender, object data)
        {
            if (sender is RenritoImageButton lockButton && lockButton.Parent is Grid lockDeviceButtonGrid && lockDeviceButtonGrid.Parent is DeviceControlTemplate deviceControlTemplate && deviceControlTemplate.Parent is DeviceControlRepeater deviceControlRepeater && deviceControlTemplate.BindingContext is DeviceControlItem deviceControlItem)
            {
                deviceControlRepeater.OnLockEvent(deviceControlTemplate, deviceControlItem);
                return;
            }
            Logger.Warn(DEBUG_TAG, "Tapping lock button failed!");
        }

        /// <summary>
        /// Uses the same parent-chain lookup and calls OnArrivalEvent; the arrival button must also
        /// sit directly in a Grid inside the template.
        /// </summary>
        private void ArrivalButton_Clicked(object sender, object data)
        {
            if (sender is RenritoImageButton arrivalButton && arrivalButton.Parent is Grid lockDeviceButtonGrid && lockDeviceButtonGrid.Parent is DeviceControlTemplate deviceControlTemplate && deviceControlTemplate.Parent is DeviceControlRepeater deviceControlRepeater && deviceControlTemplate.BindingContext is DeviceControlItem deviceControlItem)
            {
                deviceControlRepeater.OnArrivalEvent(deviceControlTemplate, deviceControlItem);
                return;
            }
            Logger.Warn(DEBUG_TAG, "Tapping arrival button failed!");
        }

        /// <summary>
        /// Uses the same parent-chain lookup and calls OnDepartureEvent; a failed lookup only
        /// produces a warning.
        /// </summary>
        private void DepartureButton_Clicked(object sender, object data)
        {
            if (sender is RenritoImageButton departureButton && departureButton.Parent is Grid lockDeviceButtonGrid && lockDeviceButtonGrid.Parent is DeviceControlTemplate deviceControlTemplate && deviceControlTemplate.Parent is DeviceControlRepeater deviceControlRepeater && deviceControlTemplate.BindingContext is DeviceControlItem deviceControlItem)
            {
                deviceControlRepeater.OnDepartureEvent(deviceControlTemplate, deviceControlItem);

                return;
            }
            Logger.Warn(DEBUG_TAG, "Tapping departure button failed!");
        }

        /// <summary>
        /// The template's bindings and every click handler read template.BindingContext, so the
        /// cell's new item is copied there before the base notification runs.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            View.BindingContext = BindingContext;
            base.OnBindingContextChanged();
        }
    }

    /// <summary>
    /// Maps a wake-up type to an icon source. Knock and LongPush each have their own glyph. Null,
    /// None and any other enum value return null, which leaves the image without a source.
    /// </summary>
    class WakeUpTypeImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Unboxing throws for a non-null value that is not a LockWakeUpType or its underlying
            // type, so this converter suits only the WakeUpType binding.
            LockWakeUpType wakeUpType = (LockWakeUpType)value;

            if (LockWakeUpType.None == wakeUpType)
            {
                return null;
            }
            if (LockWakeUpType.Knock == wakeUpType)
            {
                return SharedControls.LoadIconAsSource("\uE959");
            }
            if (LockWakeUpType.LongPush == wakeUpType)
            {
                return SharedControls.LoadIconAsSource("\uE95A");
            }

            return null;
        }

        /// <summary>
        /// The cell's bindings only read from the item into Image.Source and Label.Text, so no
        /// write-back path is supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Same case split as the image converter, but unmatched cases return an empty string instead
    /// of null, so the label shows no text instead of a stale value.
    /// </summary>
    class WakeUpTypeTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            LockWakeUpType wakeUpType = (LockWakeUpType)value;

            if (LockWakeUpType.None == wakeUpType)
            {
                return string.Empty;
            }
            if (LockWakeUpType.Knock == wakeUpType)
            {
                return SharedResource.TextKnockToWakeupDevice;
            }
            if (LockWakeUpType.LongPush == wakeUpType)
            {
                return SharedResource.TextPushToWakeupDevice;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
