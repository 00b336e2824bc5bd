/*
 * Wraps one Lock as a bindable row model for the device control repeater. It turns lock fields,
 * optional header and description text and caller-set overrides into visibility flags, grid spans,
 * column layouts and test automation ids. Instances come only from CreateDeviceControlItem,
 * because the constructor is private and Header, Description and the wake-up flag have private
 * setters that its initializer fills. Almost every property is computed from the current lock on
 * each read, so bindings re-read them only when PropertyChanged is raised, which happens when the
 * lock is replaced through Item or RefreshLock. Enabled state also depends on the current
 * workspace's lock access schedule, which the repeater pushes in through
 * OnLockAccessScheduleStateChanged.
 */
using System;
using System.ComponentModel;
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedResources.Styles;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls.Repeaters.DeviceControlRepeater
{
    /// <summary>
    /// PropertyChanged is raised by hand, and only from the Item setter and
    /// OnLockAccessScheduleStateChanged.
    /// </summary>
    public class DeviceControlItem : INotifyPropertyChanged // Doesn't inherit BindableObject as it needs to be the same as when we worked with ObservableCollection<RenritoObject>
    {
        /// <summary>
        /// Read by nearly every property without a null check, so a null lock makes those reads
        /// throw.
        /// </summary>
        private Lock lockDevice;
        public event PropertyChangedEventHandler PropertyChanged; // Same as BindableObject

        public string Header { get; private set; } = string.Empty;
        public string Description { get; private set; } = string.Empty;
        /// <summary>
        /// Caller switch combined with the lock's WakeUp type in ShowWakeUpInformation; false hides
        /// the wake-up hint even for locks that have a wake-up type.
        /// </summary>
        private bool showWakeUpInformation = true;

        private DeviceControlItem(Lock lockDevice, string currentDeviceOwner)
        {
            this.lockDevice = lockDevice;
            this.CurrentDeviceOwner = currentDeviceOwner;
        }

        /// <summary>
        /// Header and description default to empty strings, which HeaderVisible and
        /// DescriptionVisible treat as hidden; null behaves the same, since both use IsNullOrEmpty.
        /// </summary>
        public static DeviceControlItem CreateDeviceControlItem(Lock lockDevice, string currentDeviceOwner, bool showWakeUpInfo = true, string header = "", string description = "")
        {
            return new DeviceControlItem(lockDevice, currentDeviceOwner) {showWakeUpInformation = showWakeUpInfo, Header = header, Description = description};
        }

        /// <summary>
        /// Each button id fills a shared format string with the lock category, an operation word
        /// and the serial number, so ids differ per lock and per button.
        /// </summary>
        public string UnlockButtonTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.LockOperationButton, this.lockDevice.Category, "Unlock", this.lockDevice.SerialNumber);
        public string LockButtonTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.LockOperationButton, this.lockDevice.Category, "Lock", this.lockDevice.SerialNumber);
        public string ArriveButtonTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.LockOperationButton, this.lockDevice.Category, "Arrive", this.lockDevice.SerialNumber);
        public string DepartureButtonTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.LockOperationButton, this.lockDevice.Category, "Depart", this.lockDevice.SerialNumber);
        public string TestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.Item, this.lockDevice.Category, this.lockDevice.SerialNumber);
        public string WakeUpTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.WakeUpLabel, this.lockDevice.Category, this.lockDevice.SerialNumber);
        public string HeaderTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.HeaderLabel, this.lockDevice.Category, this.lockDevice.SerialNumber);
        public string DescriptionTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.DescriptionLabel, this.lockDevice.Category, this.lockDevice.SerialNumber);
        /// <summary>
        /// This id also embeds the last known battery status ahead of category and serial, so the
        /// id changes whenever the status does.
        /// </summary>
        public string ShowBatteryStatusTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.BatteryStatuslayout, this.lockDevice.LastKnownBatteryStatus, this.lockDevice.Category, this.lockDevice.SerialNumber);
        public string LiftHandleBeforeLockingTestAutomationId => string.Format(AutomationIds.DalviDexShared.DeviceControlItem.LiftHandleBeforeLockingLayout, this.lockDevice.Category, this.lockDevice.SerialNumber);


        // Override visibility of unlock button independent of the lock device unlock only setting.
        public bool? OverrideUnlockButtonVisibility { get; set; }
        // Override visibility of lock button independent of the lock device unlock only setting.
        public bool? OverrideLockButtonVisibility { get; set; }
        // Override visibility of arrival registration button independent of the lock category.
        public bool? OverrideArrivalButtonVisibility { get; set; }
        // Override visibility of departure registration button independent of the lock category.
        public bool? OverrideDepartureButtonVisibility { get; set; }

        /// <summary>
        /// Setting the lock raises PropertyChanged for a fixed list of names, among them
        /// Description, ShowBatteryStatus, IsEnabled and LastKnownBatteryStatus; no identity check
        /// happens here, RefreshLock adds that.
        /// </summary>
        public Lock Item
        {
            get => this.lockDevice;
            set
            {
                this.lockDevice = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsUnlockOnly"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.Description)));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("QuantityEnabled"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Quantity"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TimeEnabled"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Hours"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Minutes"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ServiceStatusIndex"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.ShowBatteryStatus)));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.IsEnabled)));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.LastKnownBatteryStatus)));
                }
            }
        }

        /// <summary>
        /// Either condition disables the item; for example a lock whose battery is Out stays
        /// disabled even when the schedule state is Allowed.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (this.lockDevice.LastKnownBatteryStatus == BatteryStatus.Out || !this.IsGrantedLockAccessBySchedule)
                {
                    return false;
                }

                return true;
            }
        }

        public bool ShowLiftDoorHandleBeforeLockingInformation => this.lockDevice.RequiresLiftedDoorHandleBeforeLocking;

        /// <summary>
        /// True only when the lock's wake-up type is not None and the creator did not pass
        /// showWakeUpInfo as false.
        /// </summary>
        public bool ShowWakeUpInformation => this.lockDevice.WakeUp != LockWakeUpType.None && this.showWakeUpInformation;
        public LockWakeUpType WakeUpType => this.lockDevice.WakeUp;
        public string CurrentDeviceOwner { get; private set; }

        public bool HeaderLineVisible
        {
            get
            {
                return this.HeaderVisible || this.DescriptionVisible || this.ShowWakeUpInformation || this.ShowLiftDoorHandleBeforeLockingInformation;
            }
        }

        public bool RegistrationButtonsLayoutVisible
        {
            get
            {
                return this.AllowArrivalRegistration || this.AllowDepartureRegistration;
            }
        }

        /// <summary>
        /// Shown only when both buttons are, which matches the two-column case in
        /// LockControlColumnDefinitions.
        /// </summary>
        public bool UnlockLockSeparationLineVisible
        {
            get
            {
                return this.UnlockButtonVisible && this.LockButtonVisible;
            }
        }



        public bool HeaderVisible
        {
            get
            {
                if (String.IsNullOrEmpty(this.Header))
                {
                    return false;
                }
                return true;
            }
        }

        public bool DescriptionVisible
        {
            get
            {
                if (String.IsNullOrEmpty(this.Description))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Without an override the unlock button is always shown, whatever the lock's UnlockOnly
        /// flag says.
        /// </summary>
        public bool UnlockButtonVisible
        {
            get
            {
                if (this.OverrideUnlockButtonVisibility != null)
                {
                    return (bool)this.OverrideUnlockButtonVisibility;
                }
                return true;
            }
        }

        /// <summary>
        /// Without an override, unlock-only locks hide the lock button; an override wins in either
        /// direction.
        /// </summary>
        public bool LockButtonVisible
        {
            get
            {
                if (this.OverrideLockButtonVisibility != null)
                {
                    return (bool)this.OverrideLockButtonVisibility;
                }
                return !this.lockDevice.UnlockOnly;
            }
        }

        /// <summary>
        /// Span 2 lets the lock button fill both columns when the unlock button is hidden; for
        /// example, OverrideUnlockButtonVisibility false gives span 2 here.
        /// </summary>
        public int LockButtonSpan
        {
            get
            {
                if (this.UnlockButtonVisible)
                {
                    return 1;
                }
                return 2;
            }
        }

        public int UnlockButtonSpan
        {
            get
            {
                if (this.LockButtonVisible)
                {
                    return 1;
                }
                return 2;
            }
        }

        /// <summary>
        /// An override wins; otherwise the Staff and Combined categories allow arrival and every
        /// other category does not.
        /// </summary>
        public bool AllowArrivalRegistration
        {
            get
            {
                if (this.OverrideArrivalButtonVisibility != null)
                {
                    return (bool)this.OverrideArrivalButtonVisibility;
                }
        
                // Only for Staff
                if (this.lockDevice.Category == LockCategoryType.Staff || this.lockDevice.Category == LockCategoryType.Combined)
                {
                    return true;
                }
                return false;
            }
        }

        //In case departure button is hidden, arrival button takes full width and vice versa
        public int DepartureRegistrationButtonSpan
        {
            get
            {
                if (this.AllowArrivalRegistration)
                {
                    return 1;
                }
                return 2;
            }
        }

        public int ArrivalRegistrationButtonSpan
        {
            get
            {
                if (this.AllowDepartureRegistration)
                {
                    return 1;
                }
                return 2;
            }
        }

        /// <summary>
        /// Same rule as arrival: the override comes first, then the Staff or Combined category.
        /// </summary>
        public bool AllowDepartureRegistration
        {
            get
            {
                if (this.OverrideDepartureButtonVisibility != null)
                {
                    return (bool)this.OverrideDepartureButtonVisibility;
                }
                // Only for Staff
                if (this.lockDevice.Category == LockCategoryType.Staff || this.lockDevice.Category == LockCategoryType.Combined)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The critical check relies on BatteryStatus ordering: any value at or above AlmostEmpty
        /// counts, and a missing CoreInfo is treated as the setting being off.
        /// </summary>
        public bool ShowBatteryStatus
        {
            get
            {
                // Battery information should only be displayed for battery locks.
                if (!this.lockDevice.BatteryPowered)
                {
                    return false;
                }
                
                // If the lock is out always show battery state; critical states only when configured.
                if (this.lockDevice.LastKnownBatteryStatus == BatteryStatus.Out || ((AbstractDalviDexSharedUI.Core.CoreInfo?.ShowCriticalBatteryInformationIcons ?? false) && this.lockDevice.LastKnownBatteryStatus >= BatteryStatus.AlmostEmpty))
                {
                    return true;
                }
                
                // Do not display the label if the state is high or okay.
                return false;
            }
        }

        /// <summary>
        /// Exposed so bindings can read the status; it is one of the names raised when Item
        /// changes.
        /// </summary>
        public BatteryStatus LastKnownBatteryStatus => this.lockDevice.LastKnownBatteryStatus;

        /// <summary>
        /// Access counts as granted when the current workspace has no active schedules or the last
        /// evaluation was Allowed; any other state disables the item through IsEnabled.
        /// </summary>
        public bool IsGrantedLockAccessBySchedule => AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules == null || AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules.LastLockAccessScheduleEvaluationState == LockAccessScheduleState.Allowed;

        /// <summary>
        /// Accepts only a lock with the same ObjectId and assigns it through the Item setter so
        /// bindings are notified; a different lock throws.
        /// </summary>
        public void RefreshLock(Lock updatedLock)
        {
            if (this.Item.ObjectId == updatedLock.ObjectId)
            {
                this.Item = updatedLock;
            }
            else
            {
                throw new Exception("Unable to replace with another lock.");
            }
        }

        /// <summary>
        /// Logs the workspace's latest schedule state, which may be null, then raises only
        /// IsEnabled, which reads the schedule through IsGrantedLockAccessBySchedule.
        /// </summary>
        internal void OnLockAccessScheduleStateChanged()
        {
            Logger.Info(Logger.Categories.DEVELOPER, $"Updating DeviceControlItem with AccessScheduleState: {AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules?.LastLockAccessScheduleEvaluationState} for Lock: {this.lockDevice.SerialNumber}");

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsEnabled)));
        }
        #region Bind
        /// <summary>
        /// Builds a new collection on each read: two equal star columns when both buttons show,
        /// otherwise one Auto column for whichever button remains.
        /// </summary>
        public ColumnDefinitionCollection LockControlColumnDefinitions
        {
            get
            {
                if (this.LockButtonVisible && this.UnlockButtonVisible)
                {
                    return new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)}
                    };
                }

                return new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Auto)},
                };
            }
        }

        /// <summary>
        /// Same pattern for the arrival and departure buttons, driven by AllowArrivalRegistration
        /// and AllowDepartureRegistration.
        /// </summary>
        public ColumnDefinitionCollection RegistrationColumnDefinitions
        {
            get
            {
                if (this.AllowArrivalRegistration && this.AllowDepartureRegistration)
                {
                    return new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)}
                    };
                }

                return new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Auto)},
                };
            }
        }

        #endregion
    }
}
