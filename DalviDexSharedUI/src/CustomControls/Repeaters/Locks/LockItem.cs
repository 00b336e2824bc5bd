/*
 * Wraps a Lock for display in a repeater. Four static factories fill Title, Description and
 * ExtraInformation from the lock alone or from a related Location, KeySafe or MedicineCabinet, and
 * each puts the serial number in a different field. The private constructor forces creation
 * through these factories, which return already completed tasks. The Show flags and the automation
 * id are computed from the stored values on every read.
 */
using System.Threading.Tasks;
using SharedResources.AutomationIds;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Lock = DalviDex.AssistedLiving.DigitalKey.Model.Lock;

namespace DalviDexSharedUI.CustomControls.Repeaters.Locks
{
    public class LockItem
    {
        /// <summary>
        /// Set only by the constructor. TestAutomationId reads its serial number, so a null lock
        /// makes that property throw.
        /// </summary>
        private readonly Lock lockDevice;
        public string Title { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string ExtraInformation { get; set; } = string.Empty;

        LockItem(Lock lockDevice)
        {
            this.lockDevice = lockDevice;
        }

        public static Task<LockItem> CreateLockItem(Lock lockDevice)
        {
            // For a bare lock, the serial number is the title and the lock's own description fills
            // Description.
            LockItem lockItem = new LockItem(lockDevice)
            {
                Title = lockDevice.SerialNumber,
                Description = lockDevice.Description
            };

            return Task.FromResult(lockItem);
        }

        public static Task<LockItem> CreateLockItem(Location location, Lock lockDevice)
        {
            // With a location, the serial moves to ExtraInformation and the location's full name
            // becomes the title.
            LockItem lockItem = new LockItem(lockDevice)
            {
                Title = location.Fullname,
                Description = location.Description,
                ExtraInformation = lockDevice.SerialNumber,
            };

            return Task.FromResult(lockItem);
        }

        public static Task<LockItem> CreateLockItem(KeySafe keySafe, Lock lockDevice)
        {
            // A key safe keeps the serial number as title but takes its description from the key
            // safe.
            LockItem lockItem = new LockItem(lockDevice)
            {
                Title = lockDevice.SerialNumber,
                Description = keySafe.Description,
            };

            return Task.FromResult(lockItem);
        }

        public static Task<LockItem> CreateLockItem(MedicineCabinet medicineCabinet, Lock lockDevice)
        {
            // Description stays empty here, so ShowDescription is false for medicine-cabinet
            // items.
            LockItem lockItem = new LockItem(lockDevice)
            {
                Title = medicineCabinet.Description,
                ExtraInformation = lockDevice.SerialNumber,
            };

            return Task.FromResult(lockItem);
        }

        public Lock LockDevice => lockDevice;

        /// <summary>
        /// A factory may overwrite the empty default with null; IsNullOrEmpty treats that the same
        /// as empty.
        /// </summary>
        public bool ShowDescription => !string.IsNullOrEmpty(Description);

        public bool ShowExtraInformation => !string.IsNullOrEmpty(ExtraInformation);

        public string TestAutomationId => string.Format(AutomationIds.Shared.LockItem.Item, lockDevice.SerialNumber);
    }
}
