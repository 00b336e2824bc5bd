/*
 * Repeats DeviceControlCell rows over DeviceControlItem models and turns button taps from the
 * cells into public events that carry the tapped item and its index. On construction it subscribes
 * to the current workspace's schedule change event and forwards each change to every item, so each
 * item re-raises IsEnabled; Dispose removes that subscription.
 */
using System;
using System.Linq;
using SharedResources.Styles;
using SharedUI.Controls.Repeaters;
using Xamarin.Forms;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDexSharedUI.CustomControls.Repeaters.DeviceControlRepeater
{
    public class DeviceControlRepeater : RenritoRepeater<DeviceControlCell, DeviceControlItem>, IDisposable
        {
        public event EventHandler<ItemTappedEventArgs> UnlockEvent;
        public event EventHandler<ItemTappedEventArgs> LockEvent;
        public event EventHandler<ItemTappedEventArgs> ArrivalEvent;
        public event EventHandler<ItemTappedEventArgs> DepartureEvent;

        public DeviceControlRepeater(int itemSpacing) : base(itemSpacing)
        {
            this.BackgroundColor = SharedStyles.BackgroundGrayColor;
            
            // Through this handler the workspace keeps a reference to the repeater until Dispose
            // runs.
            AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.LockAccessScheduleStateChanged += this.ActiveWorkspace_LockAccessScheduleStateChanged;
        }

        private void ActiveWorkspace_LockAccessScheduleStateChanged(object sender, LockAccessScheduleState e)
        {
            // Before items are assigned there is nothing to refresh; the state argument goes
            // unused because each item reads the schedule itself.
            if (this.ItemsSource == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                item.OnLockAccessScheduleStateChanged();
            }
        }

        internal bool MultipleItems
        {
            get
            {
                // Count() enumerates the source; a null source and a single item both give false.
                if (this.ItemsSource != null && this.ItemsSource.Count() > 1)
                {
                    return true;
                }
                return false;
            }
        }

        // Eliminates the need for using BindingRelativeSource inside the DataTemplate
        internal void OnUnlockEvent(object sender, DeviceControlItem item)
        {
            // The group argument is null; the index comes from a list copy of ItemsSource, matched
            // by reference since DeviceControlItem does not override Equals, and is -1 if the item
            // is absent.
            this.UnlockEvent?.Invoke(sender, new ItemTappedEventArgs (null, item, this.ItemsSource.ToList().IndexOf(item)));
        }

        internal void OnLockEvent(object sender, DeviceControlItem item)
        {
            this.LockEvent?.Invoke(sender, new ItemTappedEventArgs(null, item, this.ItemsSource.ToList().IndexOf(item)));
        }

        internal void OnArrivalEvent(object sender, DeviceControlItem item)
        {
            this.ArrivalEvent?.Invoke(sender, new ItemTappedEventArgs(null, item, this.ItemsSource.ToList().IndexOf(item)));
        }


        internal void OnDepartureEvent(object sender, DeviceControlItem item)
        {
            this.DepartureEvent?.Invoke(sender, new ItemTappedEventArgs(null, item, this.ItemsSource.ToList().IndexOf(item)));
        }
        
        public void Dispose()
        {
            AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.LockAccessScheduleStateChanged -= this.ActiveWorkspace_LockAccessScheduleStateChanged;
        }
    }
}
