using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDexSharedUI.Enums;
using SharedResources.AutomationIds;

namespace DalviDexSharedUI.Models
{
    /// <summary>
    /// Row of a lock search result: a client, location, medicine cabinet or lock reached through
    /// the found lock, whose battery it shows.
    /// </summary>
    public class RenritoMixedListItem
    {
        private readonly Lock lockDevice;

        public RenritoMixedListItem(Lock lockDevice)
        {
            this.lockDevice = lockDevice;
        }

        public string Id { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public MixedItemType ItemType { get; set; }

        public BatteryStatus BatteryStatus => lockDevice.LastKnownBatteryStatus;

        /// <summary>
        /// As for a device row: only battery locks, always when discharged, from low on when the
        /// core is set to show critical battery icons.
        /// </summary>
        public bool ShowBatteryStatus => lockDevice.BatteryPowered &&
            (BatteryStatus == BatteryStatus.Discharged ||
             (AbstractDalviDexSharedUI.Core.CoreInfo?.ShowCriticalBatteryInformationIcons ?? false) && BatteryStatus >= BatteryStatus.Low);

        public string TestAutomationId => string.Format(AutomationIds.Shared.RenritoMixedListItem.Item, DisplayName);
    }
}
