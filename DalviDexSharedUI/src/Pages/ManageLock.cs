/*
 * A Xamarin.Forms page that offers maintenance actions for one lock: a battery change, battery
 * depassivation and a critical firmware upgrade. The constructor builds the view and adds each
 * action only when the lock's properties and the user's permissions allow it. InitializePage then
 * adjusts those same controls: it hides the upgrade action by phone battery level and firmware
 * availability, and disables actions when the lock access schedule is not InSchedule. Each
 * button's synchronous command starts an async handler, and the handlers report failures through
 * NavigationService error alerts. The holder id goes out as a client id or a location id depending
 * on the lock category.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Controls.InformationSegments;
using SharedUI.Pages;
using SharedUI.Popup;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using TellaRen.Exceptions;
using DalviDexSharedUI.Appearance;
using DalviDexSharedUI.CustomControls;
using DalviDexSharedUI.Helpers;
using Xamarin.Forms;

namespace DalviDexSharedUI.Pages
{
    public class ManageLock : AbstractRenritoPage
    {
        /// <summary>
        /// Tag passed to every Logger call on this page.
        /// </summary>
        private const string DEBUG_TAG = "ManageLock";

        private readonly Lock lockItem;
        /// <summary>
        /// Can be null or blank; the handlers then send no client or location id for the holder.
        /// </summary>
        private readonly string objectHolderId;

        /// <summary>
        /// Assigned only when the protocol and permission check in CreateMainView passes, otherwise
        /// null, which is why InitializePage checks it before use.
        /// </summary>
        private InformationSegmentWithIcons checkCriticalLockUpgradeAction;
        private StackLayout lockAccessScheduleDeniedLayout;
        /// <summary>
        /// Assigned only for battery-powered locks with software major version 13 and no battery
        /// resistor support; null in every other case.
        /// </summary>
        private InformationSegmentWithIcons depassivationAction;

        public ManageLock(Lock clientLockItem, string selectedObjectHolderId)
            : base(true, true)
        {
            AutomationId = AutomationIds.DalviDexShared.ManageLockPage.Page;
            lockItem = clientLockItem;
            objectHolderId = selectedObjectHolderId;
            Title = clientLockItem.SerialNumber;
            IconImageSource = SharedControls.LoadIconAsSource("\uE955", SharedStyles.RenritoBlue);

            // The view is built here so the action fields exist before InitializePage reads them.
            Content = CreateMainView();
        }

        private ScrollView CreateMainView()
        {
            var layout = SharedControls.GetMainLayout();
            layout.BackgroundColor = SharedStyles.BackgroundGrayColor;
            layout.Spacing = 1;

            // Built from the workspace's active schedules as they are at construction and placed
            // first in the layout.
            lockAccessScheduleDeniedLayout =
                new LockAccessDeniedByScheduleLayout(AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules);
            layout.Children.Add(lockAccessScheduleDeniedLayout);
            layout.Children.Add(SharedControls.GetSpacer(SharedStyles.BackgroundGrayColor));

            if (lockItem.BatteryPowered)
            {
                var changeBatteryButton = new InformationSegmentWithIcons(SharedResource.TextLocksmithChangeBattery,
                    SharedControls.LoadIconAsSource("\uE960"))
                {
                    AutomationId = AutomationIds.DalviDexShared.ManageLockPage.ChangeBatteryButton,
                    Command = new Command(() =>
                    {
                        // The command delegate is synchronous, so the handler's task is passed to
                        // ForgetOrThrow instead of being awaited.
                        ChangeBattery().ForgetOrThrow(nameof(CreateMainView));
                    })
                };
                layout.Children.Add(changeBatteryButton);

                // For example, a lock on 13.x without resistor support gets the action, while a
                // lock on 14.x or one that supports the resistor does not.
                if (lockItem.SoftwareVersion.Major == 13 && !lockItem.BatteryResistorSupported)
                {
                    depassivationAction = new InformationSegmentWithIcons(SharedResource.TextExerciseBattery,
                        SharedControls.LoadIconAsSource("\uE95F"))
                    {
                        Command = new Command(() =>
                        {
                            DoDepassivation().ForgetOrThrow(nameof(CreateMainView));
                        }),
                        AutomationId = AutomationIds.HomeCare.DalviDexShared.ManageLockPage.StartDepassivationButton
                    };
                    layout.Children.Add(depassivationAction);
                }
            }

            // && binds tighter than ||, so this reads as (Harald and its permission) or (Tyra and
            // its permission); InitializePage repeats the same test and both must stay in step.
            if (lockItem.Protocol == LockProtocolType.Harald &&
                AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeHarald ||
                lockItem.Protocol == LockProtocolType.Tyra &&
                AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeTyra)
            {
                checkCriticalLockUpgradeAction = new InformationSegmentWithIcons(
                    SharedResource.TextCriticalFirmwareUpgrade,
                    SharedControls.LoadIconAsSource("\uE961"))
                {
                    AutomationId = AutomationIds.DalviDexShared.ManageLockPage.CheckCriticalLockUpgradeButton,
                    Command = new Command(() =>
                    {
                        CheckCriticalLockUpgrade().ForgetOrThrow(nameof(CreateMainView));
                    })
                };
                layout.Children.Add(checkCriticalLockUpgradeAction);
            }

            return new ScrollView {Content = layout};
        }

        /// <summary>
        /// Asks the server for the lock's critical firmware and returns the FirmwareFile, which can
        /// be null when the response has none; request exceptions are not caught here and reach the
        /// caller.
        /// </summary>
        private async Task<FirmwareFile> CriticalFirmwareAvailable(Lock lockDevice)
        {
            var firmwaresRequest = new GetCriticalFirmwareRequest()
            {
                Token = await SharedUI.SharedAppUI.AppToken(),
                LockId = lockDevice.ObjectId
            };

            var firmwaresResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetCriticalFirmwareRequest, GetFirmwareResponse>(
                firmwaresRequest);

            Logger.Info(DEBUG_TAG,
                $"Got {firmwaresResponse.FirmwareFile?.Name} critical firmwares for lock {lockDevice.SerialNumber}");

            return firmwaresResponse.FirmwareFile;
        }

        private async Task CheckCriticalLockUpgrade()
        {
            try
            {
                // The firmware lookup runs before the battery and schedule checks, so the request
                // is sent even when those checks then stop the upgrade.
                var selectedFirmwareFile = await CriticalFirmwareAvailable(lockItem);

                // Depends on the ordering of BatteryStatus: Critical and every higher value
                // block the upgrade.
                if (lockItem.LastKnownBatteryStatus >= BatteryStatus.Critical)
                {
                    await SharedAppUI.Current.NavigationService.ShowAlert(this,
                        $"{SharedResource.TextFirmwareUpgradeUnableToStart}{Environment.NewLine}{SharedResource.TextGenericReason} {SharedResource.TextAppInfoBatteryCritical}",
                        null, SharedResource.ButtonOk);
                    return;
                }

                // The schedule is evaluated again at tap time, separately from the enabled state
                // InitializePage set.
                var lockAccessScheduleState =
                    await AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.EvaluateLockAccessSchedule(
                        AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules);

                if (lockAccessScheduleState == LockAccessScheduleState.OutOfSchedule)
                {
                    await SharedAppUI.Current.NavigationService.ShowAlert(this, SharedResource.TextLockAccessDeniedBySchedule, null, SharedResource.ButtonOk);
                    return;
                }

                // Only OutOfSchedule and RequiresPairing stop the upgrade here; every other state
                // continues to the firmware check.
                if (lockAccessScheduleState == LockAccessScheduleState.RequiresPairing)
                {
                    await SharedAppUI.Current.NavigationService.ShowAlert(this, SharedResource.TextLockAccessDeniedByNoTimeCheck, null, SharedResource.ButtonOk);
                    return;
                }

                if (selectedFirmwareFile != null)
                {
                    Logger.Info(DEBUG_TAG,
                        $"Found valid Critical Firmware in cache for Lock: {lockItem.SerialNumber} File: {selectedFirmwareFile.Name}");

                    // The popup receives the lock and holder ids rather than the Lock object, and
                    // it is initialized before it is pushed.
                    var firmwareUpgradePopup = new PerformFirmwareUpgradePopup(lockItem.ObjectId, objectHolderId);
                    await firmwareUpgradePopup.InitializePage();
                    await SharedAppUI.Current.NavigationService.PushPopupAsync(firmwareUpgradePopup);
                }
                else
                {
                    await SharedAppUI.Current.NavigationService.ShowAlert(this, SharedResource.TextFirmwareUpgradeNoCriticalFirmwareFound);
                }
            }
            catch (Exception ex)
            {
                // Failures from the firmware request and from the popup are logged and shown here,
                // so none escape to ForgetOrThrow.
                Logger.Error(DEBUG_TAG, $"Exception during CheckCriticalLockFirmware. Ex: {ex}", ex);
                await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex);
            }
        }

        private async Task DoDepassivation()
        {
            try
            {
                // Both ids default to empty; they stay empty when the holder id is blank or the
                // category matches neither branch, and the client list then holds a single empty
                // string.
                var ClientId = string.Empty;
                var LocationId = string.Empty;

                if (!string.IsNullOrWhiteSpace(objectHolderId))
                {
                    // ClientRoom is not in this list, unlike ChangeBattery, so a ClientRoom lock
                    // sends an empty client id here.
                    if (lockItem.Category == LockCategoryType.ClientDoor || lockItem.Category == LockCategoryType.Cabinet)
                    {
                        ClientId = objectHolderId;
                    }
                    else if (lockItem.Category == LockCategoryType.ContainerDoor)
                    {
                        LocationId = objectHolderId;
                    }
                }

                // Uses LockControlRequestType.Start, with the client id wrapped in a one-item list
                // and the location id passed separately.
                await Common.DoLockBatteryDepassivation(lockItem, new List<string> { ClientId }, LockControlRequestType.Start, this, LocationId);
            }
            catch (TellaRenException ex)
            {
                Logger.Error(DEBUG_TAG, $"TellaRenException during Battery Depassivation. Ex: {ex}", ex);
                await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Exception during Battery Depassivation. Ex: {ex}", ex);
                await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex);
            }
        }

        private async Task ChangeBattery()
        {
            // Nothing happens if the user answers No.
            var result = await DisplayAlert(SharedResource.TextQuestion,
                string.Format(SharedResource.TextLocksmithBatteryChangeVerify, lockItem.SerialNumber),
                SharedResource.TextYes, SharedResource.TextNo);

            if (result)
            {
                // The exception is held until the finally block so the progress indicator is
                // hidden before any error alert appears.
                Exception exception = null;
                var request = new BatteryChangeRequest {LockId = lockItem.ObjectId};
                // Only null is checked here, whereas DoDepassivation also skips blank ids, so an
                // empty holder id is copied into the request.
                if (objectHolderId != null)
                {
                    if (lockItem.Category == LockCategoryType.ClientDoor || lockItem.Category == LockCategoryType.Cabinet || lockItem.Category == LockCategoryType.ClientRoom)
                    {
                        request.ClientId = objectHolderId;
                    }
                    else if (lockItem.Category == LockCategoryType.ContainerDoor)
                    {
                        request.LocationId = objectHolderId;
                    }
                }

                // The token is fetched outside the try, so a failure here leaves ChangeBattery
                // before any progress is shown and goes to ForgetOrThrow.
                request.Token = await SharedUI.SharedAppUI.AppToken();

                try
                {
                    await SharedAppUI.Current.NavigationService.ShowProgress(
                        SharedResource.TextLocksmithBatteryChangeInProgress);
                    await AbstractDalviDexSharedUI.Core.ProcessRequest<BatteryChangeRequest, BatteryChangeResponse>(request);
                }
                catch (TellaRenException ex)
                {
                    Logger.Error(DEBUG_TAG, $"TellaRenException during Battery change. Ex: {ex}", ex);
                    exception = ex;
                }
                catch (Exception ex)
                {
                    Logger.Error(DEBUG_TAG, $"Exception during Battery change. Ex: {ex}", ex);
                    exception = ex;
                }
                finally
                {
                    // Runs whether the request succeeded or failed, so the progress indicator does
                    // not stay on screen.
                    await SharedAppUI.Current.NavigationService.HideProgress();

                    if (exception != null)
                    {
                        await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exception);
                    }
                    else
                    {
                        var batteryChangeDonePopup = new ShowMessagePopupPage(
                            SharedResource.TextBatteryChangeDoneHeader,
                            SharedResource.TextBatteryChangeDoneMessage,
                            SharedResource.ButtonOk,
                            SharedControls.LoadImageSource(DalviDexSharedImages.GetLockAppCommunicationCloseImage))
                        {
                            AutomationId = AutomationIds.DalviDexShared.ManageLockPage.BatteryChangeTestLockPopup
                        };

                        await SharedAppUI.Current.NavigationService.PushPopupAsync(batteryChangeDonePopup);
                        // WaitOne blocks a thread-pool thread rather than the UI thread until the
                        // popup signals, so ChangeBattery completes only after the popup is
                        // closed.
                        await Task.Run(() => batteryChangeDonePopup.WaitForPageToPop.WaitOne());
                    }
                }
            }
        }

        /// <summary>
        /// Call after construction; it reads the controls CreateMainView created, and request
        /// exceptions from CriticalFirmwareAvailable are not caught here.
        /// </summary>
        public override async Task InitializePage()
        {
            Logger.Info(DEBUG_TAG, "Page is initializing");

            if (lockItem.Protocol == LockProtocolType.Harald &&
                AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeHarald ||
                lockItem.Protocol == LockProtocolType.Tyra &&
                AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization.Permissions.EnableCriticalFirmwareUpgradeTyra)
            {
                if (checkCriticalLockUpgradeAction != null)
                {
                    // ChargeLevel is compared to 0.5; for example, a level of 0.6 goes on to the
                    // firmware lookup and 0.4 hides the action.
                    if (SharedEssentials.GetBattery.ChargeLevel >= 0.5)
                    {
                        Logger.Info(DEBUG_TAG,
                            $"Device battery charge level: {SharedEssentials.GetBattery.ChargeLevel}, current power source: {SharedEssentials.GetBattery.PowerSource}. Allowing Firmware upgrade");
                        var selectedFirmwareFile = await CriticalFirmwareAvailable(lockItem);

                        // Shown only when the server returns a firmware file.
                        checkCriticalLockUpgradeAction.IsVisible = selectedFirmwareFile != null;
                    }
                    else
                    {
                        Logger.Info(DEBUG_TAG,
                            $"Device battery charge level: {SharedEssentials.GetBattery.ChargeLevel}, current power source: {SharedEssentials.GetBattery.PowerSource}. Firmware upgrade not allowed");

                        checkCriticalLockUpgradeAction.IsVisible = false;
                    }
                }
            }

            var lockAccessScheduleState =
                await AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.EvaluateLockAccessSchedule(
                    AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules);

            // Any state other than InSchedule, including RequiresPairing, disables both actions;
            // this sets IsEnabled and leaves the IsVisible value set above unchanged.
            if (lockAccessScheduleState != LockAccessScheduleState.InSchedule)
            {
                if (depassivationAction != null)
                {
                    depassivationAction.IsEnabled = false;
                }

                if (checkCriticalLockUpgradeAction != null)
                {
                    checkCriticalLockUpgradeAction.IsEnabled = false;
                }
            }
        }

        public override void CleanUpPage()
        {
        }
    }
}
