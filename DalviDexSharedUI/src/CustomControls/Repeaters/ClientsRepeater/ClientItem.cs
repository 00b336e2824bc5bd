/*
 * Wraps one client as a selectable row for the client list, with flags for which hardware, codes
 * and messages the client has, the worst lock battery state, and automation ids. The private
 * constructor makes the async CreateClientItem factory the only way in; it fills each group of
 * flags only when the matching permission is on, so disabled features leave their flags false.
 * Afterwards RefreshLockBatteryStatus and RefreshMessages reload with forced reloads and raise
 * change notifications. IsSelected is flipped by the selector cell, and the plain flag setters
 * raise no notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Extensions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Extensions;
using DigitalKeyModel = DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDexSharedUI.CustomControls.Repeaters.ClientsRepeater
{
    /// <summary>
    /// Row model bound by ClientSelectorCell; only IsSelected and the two refresh methods notify
    /// bindings.
    /// </summary>
    public class ClientItem : INotifyPropertyChanged
    {
        private bool isSelected;
        private const string DEBUG_TAG = "ClientItem";

        // The app core's managers and information, read through the app's core.
        private static DalviDex.AssistedLiving.DigitalKey.DigitalKeyManager DigitalKeyManager => AbstractDalviDexSharedUI.Core.DigitalKeyManager;
        private static DalviDex.AssistedLiving.AssistedLivingManager AssistedLivingManager => AbstractDalviDexSharedUI.Core.AssistedLivingManager;
        private static TellaRen.Settings.CoreInformation CoreInfo => AbstractDalviDexSharedUI.Core.CoreInfo;

        /// <summary>
        /// Private so that callers go through CreateClientItem, which fills the flags
        /// asynchronously.
        /// </summary>
        private ClientItem(Client client)
        {
            Item = client;
        }

        /// <summary>
        /// Builds the item and awaits each lookup in turn; nothing is notified because the item is
        /// not yet bound.
        /// </summary>
        public static async Task<ClientItem> CreateClientItem(Client client)
        {
            ClientItem item = new ClientItem(client);

            // This block must run before the time and attendance block, since the QR check there
            // reads HasLock and HasKeysafe.
            if (DigitalKeyManager.Authorization.Permissions.IsDigitalKeyManagementEnabled)
            {
                var locks = await client.GetLocks(DigitalKeyManager.Model);
                item.HasLock = locks.Count > 0;

                var medicineCabinets = await client.ClientMedicineCabinets(DigitalKeyManager.Model, DigitalKeyManager.Authorization);
                item.HasMedicalCabinet = medicineCabinets.Count > 0;

                var locations = await client.ClientLocations(DigitalKeyManager.Model);
                item.HasLocation = locations.Count > 0;

                var keysafes = await client.ClientKeySafes(DigitalKeyManager.Model);
                item.HasKeysafe = keysafes.Count > 0;
                // Uses the default forceReload of false, unlike RefreshLockBatteryStatus.
                item.WorstLockBatteryStatus = await item.FindWorstBatteryStatus();
            }

            if (AbstractDalviDexSharedUI.Core.TimeAndAttendance.Authorization.Permissions.IsTimeAndAttendanceEnabled)
            {
                var ClientBluetoothButton = await client.ClientBluetoothTag(DigitalKeyManager.Model);
                item.HasBluetoothButton = ClientBluetoothButton != null;
                var ClientNfc = await client.ClientNFC(AbstractDalviDexSharedUI.Core.TimeAndAttendance.Model);
                item.HasNfc = ClientNfc != null;
                // The QR code counts only as a fallback: a client with a QR code and no lock, NFC
                // tag, Bluetooth tag or keysafe gets true, but the same client with a keysafe
                // stays false.
                if (!string.IsNullOrEmpty(client.QRCode) && !item.HasLock && ClientNfc == null
                                                         && ClientBluetoothButton == null && !item.HasKeysafe)
                {
                    item.HasQRCode = true;
                }
            }

            if (AssistedLivingManager.Authorization.Permissions.EnableClientMessages)
            {
                var messages = await client.GetClientMessages(AssistedLivingManager.Model);
                item.HasMessages = messages.Count > 0;
                // Stops at the first message the current user is not listed as having read; a list
                // where all are read leaves AnyMessageUnread false.
                foreach (var message in messages)
                {
                    bool read = message.ReadBy.Any(x => x.ResourceId == AssistedLivingManager.Authorization.CurrentUserId);
                    if (read == false)
                    {
                        item.AnyMessageUnread = true;
                        break;
                    }
                }
            }

            return item;
        }

        public Client Item { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter notifies even when the value does not change.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public string Name => Item.Fullname;

        public bool HasLock { get; set; }

        public bool HasMedicalCabinet { get; set; }

        public bool HasKeysafe { get; set; }

        public bool HasLocation { get; set; }

        public bool HasNfc { get; set; }

        public bool HasBluetoothButton { get; set; }

        public bool HasQRCode { get; set; }

        public bool HasMessages { get; set; }

        public DigitalKeyModel.BatteryStatus WorstLockBatteryStatus { get; set; }

        /// <summary>
        /// True only when key management is enabled and either the worst status is None, or the
        /// core setting for critical battery icons is on and the status is Low or above; a null
        /// CoreInfo counts as the setting being off.
        /// </summary>
        public bool ShowBatteryStatus
        {
            get
            {
                if (DigitalKeyManager.Authorization.Permissions.IsDigitalKeyManagementEnabled &&
                    ((WorstLockBatteryStatus == DigitalKeyModel.BatteryStatus.None) ||
                     (CoreInfo?.ShowCriticalBatteryInformationIcons ?? false) &&
                     (WorstLockBatteryStatus >= DigitalKeyModel.BatteryStatus.Low)))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Notifies WorstLockBatteryStatus and ShowBatteryStatus only when the reloaded value
        /// differs, because ShowBatteryStatus is derived from it.
        /// </summary>
        public async Task RefreshLockBatteryStatus()
        {
            if (DigitalKeyManager.Authorization.Permissions.IsDigitalKeyManagementEnabled)
            {
                var newBattery = await FindWorstBatteryStatus(true);
                if (WorstLockBatteryStatus != newBattery)
                {
                    WorstLockBatteryStatus = newBattery;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WorstLockBatteryStatus)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowBatteryStatus)));
                }
            }
        }

        /// <summary>
        /// Gathers the client itself plus its medicine cabinets, locations and keysafes, and keeps
        /// the largest status found; larger enum values count as worse.
        /// </summary>
        private async Task<DigitalKeyModel.BatteryStatus> FindWorstBatteryStatus(bool forceReload = false)
        {
            Stopwatch sw = Stopwatch.StartNew();
            List<RenritoObjectHolder> allResources = new List<RenritoObjectHolder>();
            allResources.Add(Item);
            allResources.AddRange(await Item.ClientMedicineCabinets(DigitalKeyManager.Model,
                DigitalKeyManager.Authorization, forceReload));
            allResources.AddRange(await Item.ClientLocations(DigitalKeyManager.Model, forceReload));
            allResources.AddRange(await Item.ClientKeySafes(DigitalKeyManager.Model, forceReload));

            // Starts at Unknown, so with no resource reporting anything higher the result stays
            // Unknown; statuses Low then Unknown give Low.
            var worstBatteryStatus = DigitalKeyModel.BatteryStatus.Unknown;

            foreach (var resource in allResources)
            {
                var status = await resource.GetWorstBatteryStatus(DigitalKeyManager.Model);

                if (status > worstBatteryStatus)
                {
                    worstBatteryStatus = status;
                    // Once None is reached the scan stops early.
                    if (worstBatteryStatus == DigitalKeyModel.BatteryStatus.None)
                        break;
                }
            }

            sw.Stop();
            Logger.Debug(DEBUG_TAG,
                $"Completed getting worst batterystus of any lock connected to client, time taken: {sw.ElapsedMilliseconds} ms");

            return worstBatteryStatus;
        }

        public bool AnyMessageUnread { get; set; }

        /// <summary>
        /// Forces a reload of the messages, then updates both flags and notifies them.
        /// </summary>
        public async Task RefreshMessages()
        {
            var messages = await Item.GetClientMessages(AssistedLivingManager.Model, true);
            HasMessages = messages.Count > 0;
            // Sets the unread flag to false for each read message until it finds an unread one,
            // where it sets true and stops.
            foreach (var message in messages)
            {
                bool read = message.ReadBy.Any(x => x.ResourceId == AssistedLivingManager.Authorization.CurrentUserId);
                if (read == false)
                {
                    AnyMessageUnread = true;
                    break;
                }
                else
                {
                    AnyMessageUnread = false;
                }
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasMessages)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AnyMessageUnread)));
        }

        /// <summary>
        /// Each automation id fills a shared format string with the client's full name, plus the
        /// battery state or read state where those appear.
        /// </summary>
        public string TestAutomationId => string.Format(SharedResources.AutomationIds.AutomationIds.DalviDexShared.ClientItem.Item, Item.Fullname);

        public string BatteryStatusIconTestAutomationId =>
            string.Format(SharedResources.AutomationIds.AutomationIds.DalviDexShared.ClientItem.BatteryStatusIcon,
                WorstLockBatteryStatus, Item.Fullname);

        public string ClientMessageIconTestAutomationId =>
            string.Format(SharedResources.AutomationIds.AutomationIds.DalviDexShared.ClientItem.ClientMessageIcon,
                AnyMessageUnread ? "Unread" : "Read", Item.Fullname);
    }

}
