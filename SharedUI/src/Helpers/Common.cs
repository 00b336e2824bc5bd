/*
 * Runs a manual application update check: it shows a progress indicator, sends an update request
 * through the core, and either opens a modal update page or shows a no-update alert. Failures are
 * logged and mapped to an outcome string instead of propagating, so the method completes normally
 * for its caller. The finally block reports an analytics event with the outcome and installation
 * source, hides the progress indicator, and only then shows an error alert for a caught exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedResources.Resources;
using SharedUI.Navigation;
using SharedUI.Pages;

namespace SharedUI.Helpers;

/// <summary>
///     The static class containing methods that are used globally
/// </summary>
public static class Common
{
    private const string DEBUG_TAG = "Common";

    /// <summary>
    ///     Function that displays the SoftwareUpdatePage if there is a new software version is available
    /// </summary>
    /// <returns>Task for awaiting the result</returns>
    public static async Task CheckSoftwareUpdate(INavigationService navigation, ISharedCore core)
    {
        // Holds a caught exception so its alert can be shown in the finally block, after the
        // progress indicator is hidden.
        Exception exception = null;
        var updateRequest = new CheckApplicationSoftwareUpdateRequest();
        var checkApplicationSoftwareDict = new Dictionary<string, string>();

        try
        {
            await SharedAppUI.Current.NavigationService.ShowProgress(SharedResource.TextCheckingForAppUpdates, showCancel: false, updateWithCoreStatus: true, caller: "CheckSoftwareUpdate");
            var response = await SharedAppUI.Core.ProcessRequest<CheckApplicationSoftwareUpdateRequest, CheckApplicationSoftwareUpdateResponse>(updateRequest);

            // A missing UpgradeInformation is treated the same as no version being available.
            if (response.UpgradeInformation?.VersionAvailable ?? false)
            {
                checkApplicationSoftwareDict.Add("Outcome", "Version available");

                Logger.Info(DEBUG_TAG, "New software found, pushing update page...");

                var softwarePage = new SoftwareUpdatePage(response.UpgradeInformation);
                // Awaited before the push, so the page is shown only after its initialization
                // completes.
                await softwarePage.InitializePage();
                await navigation.PushModalAsync(softwarePage);
            }
            else
            {
                checkApplicationSoftwareDict.Add("Outcome", "No version available");

                Logger.Info(DEBUG_TAG, "No new software found...");
                await SharedAppUI.Current.NavigationService.ShowAlert(navigation.CurrentPage, SharedResource.TextNoUpdateAvailable);
            }
        }
        catch (Exception ex)
        {
            // Each branch sets "Outcome"; the try block can throw after its own Add, so the
            // value is assigned rather than added a second time.
            if (ex is SharedCoreException sharedCoreException && sharedCoreException.GetEnumErrorCode() == SharedCoreErrorCode.NoServiceAvailable)
            {
                checkApplicationSoftwareDict["Outcome"] = "No server contact";
            }
            else if (ex is SharedCoreException sharedCore2Exception && sharedCore2Exception.GetEnumErrorCode() == SharedCoreErrorCode.NotSupportedOnThisPlatform)
            {
                checkApplicationSoftwareDict["Outcome"] = "Function not supported";
            }
            else
            {
                checkApplicationSoftwareDict["Outcome"] = "Unexpected error";
            }

            // The exception is logged in every error case, including the two recognized error
            // codes.
            Logger.Error(DEBUG_TAG, string.Format("Unhandled exception during UpdateApplicationRequest. {0}", ex), ex);
            exception = ex;
        }
        finally
        {
            // InstallationSource is a separate key from Outcome, so this Add does not collide with
            // the entries set in the try or catch blocks.
            checkApplicationSoftwareDict.Add("InstallationSource", core.NativeImplementations.GetInstallationSourceType().ToString());
            SharedAppUI.Core.Analytics.TrackEvent("Manual check for Update", checkApplicationSoftwareDict);

            // Hidden before the error alert below, so the progress indicator and the alert are not
            // shown together.
            await SharedAppUI.Current.NavigationService.HideProgress(showSuccess: false, caller: "CheckSoftwareUpdate");

            if (exception != null)
            {
                await SharedAppUI.Current.NavigationService.ShowErrorAlert(navigation.CurrentPage, exception);
            }
        }
    }
}
