using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Values are implicit and follow declaration order rather than the order of the upgrade steps,
    /// so append new states at the end to keep existing values.
    /// </summary>
    public enum FirmwareUpgradeState
    {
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
        TestLockGenericFailed
    }
}
