/*
 * Steps of the firmware upgrade flow. The primary states are numbered implicitly, and the aliases
 * below give popup names to the same numbers, so one handler can serve both. Because aliases share
 * values, a switch cannot carry case labels for both an alias and its primary. Enum.ToString on a
 * shared value may return either name.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public enum FirmwareUpgradeState
    {
        /// <summary>
        /// Primary states run from 0 here to 21 at TestLockGenericFailed. Any stored or compared
        /// number depends on this order.
        /// </summary>
        WakeLock,
        ButtonPressForBootloader,
        SettingBootMode,
        TransferingFirmware,
        TestLockAfterTransfer,
        RebootLockWhenInTrouble,
        SearchForLockAfterTrouble,
        SearchForLockAfterTroubleFailed,
        UpgradeFailed,
        UpgradeComplete,
        TestLockAfterTransferFailed,
        /// <summary>
        /// ConnectionFailed (11) and ReadingLockParameters (14) are the only primaries without a
        /// popup alias.
        /// </summary>
        ConnectionFailed,
        DisconnectBatteryAndReportLock,
        SearchForLockAfterTroubleSuccess,
        ReadingLockParameters,
        StartingRequest,
        RebootLockAfterTransfer,
        FirmwareUpgradeAvailable,
        ConfirmFirmwareUpgrade,
        AcceptBatteryDisconnectIncaseOfTrouble,
        TestLockGeneric,
        TestLockGenericFailed,

        // The names PerformFirmwareUpgradePopup gives the steps it shows; its transitions and the
        // states this request raises meet in one handler. Only the reboot-lock-lights advice is a
        // step of its own.
        UpgradeAvailable = FirmwareUpgradeAvailable,
        UserConfirmedRebootBattey = AcceptBatteryDisconnectIncaseOfTrouble,
        /// <summary>
        /// Aliases pair by value, not by meaning. UserAdvisedTowardsRebootBattery equals
        /// ConfirmFirmwareUpgrade (18), and UserConfirmedRebootBattey equals
        /// AcceptBatteryDisconnectIncaseOfTrouble (19).
        /// </summary>
        UserAdvisedTowardsRebootBattery = ConfirmFirmwareUpgrade,
        LockNotAvailableInWirelessRange = WakeLock,
        LockInWirelessRange = SettingBootMode,
        AboutToStartUpgrade = StartingRequest,
        WaitingForLockReboot = ButtonPressForBootloader,
        UpgradingLock = TransferingFirmware,
        FinishingUpgrade = RebootLockAfterTransfer,
        UserAdvisedTowardsLockNotResponding = RebootLockWhenInTrouble,
        RestartProcess = SearchForLockAfterTrouble,
        LockFirmwareUpdatedVerifyingConnection = SearchForLockAfterTroubleSuccess,
        VerifyLockLockNotFound = SearchForLockAfterTroubleFailed,
        TestingLockOperation = TestLockAfterTransfer,
        VerifyLockOperationSolidLight = TestLockAfterTransferFailed,
        TestLockOperationFailed = UpgradeFailed,
        FinalStateSoftFailed = TestLockGeneric,
        VerifyLockOperationSolidLightIfLockIsStillWaitingForReboot = TestLockGenericFailed,
        FinalStateSuccess = UpgradeComplete,
        UserAdvisedTowardsUnknownLightButton = DisconnectBatteryAndReportLock,
        /// <summary>
        /// 22 is one past TestLockGenericFailed (21), so this state collides with no primary. A
        /// primary appended after TestLockGenericFailed would also take 22 and share this value.
        /// </summary>
        UserAdvisedTowardsRebootLockLights = 22
    }
}
