/*
 * Backs the flyout menu's two diagnostic commands: changing the log level and extracting the
 * database. Each command's CanExecute returns true only when IsBusy is false, and each starts its
 * task through ForgetOrThrow. Changing the log level opens an action sheet with one segment per
 * logging level except Trace, and each segment carries its level as a string parameter. Tapping a
 * segment calls SetLogLevel, which keeps IsBusy true while Logger.SetLogLevel applies the level
 * with the core settings.
 */
using System;
using System.Threading.Tasks;
using NLog;
using SharedCore;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedUI.Controls.InformationSegments;
using SharedUI.Navigation;
using SharedUI.PopUp;
using Xamarin.Forms;

namespace SharedUI.ViewModels
{
    public class SharedFlyoutMenuViewModel<C> : BaseViewModel<C> where C : ISharedCore
    {
        public SharedFlyoutMenuViewModel(INavigationService navigation, C core, string coreToken) : base(navigation, core, coreToken)
        {
            ChangeLogLevelCommand = new Command(() => ChangeLogLevel().ForgetOrThrow(), () => !IsBusy);
            ExtractDatabaseCommand = new Command(() => ExtractDatabase().ForgetOrThrow(), () => !IsBusy);
        }

        public Command ChangeLogLevelCommand { get; }
        public Command ExtractDatabaseCommand { get; }

        Task ChangeLogLevel()
        {
            // The subtitle shows the level currently stored in the core settings.
            var actionSheet = new ActionsheetPopupPage(SharedResource.ChangeLogLevelHeader, $"{SharedResource.CurrentLogLevel}: {core.Settings.GetCoreSetting<string>(SharedSettingTypes.LogLevel)}");

            foreach(var logLevel in LogLevel.AllLoggingLevels)
            {
                if(logLevel != LogLevel.Trace)
                {
                    var actionSheetSegment = new ActionsheetSegment(logLevel.Name, SetLogLevel, navigation: null)
                    {
                        CommandParameter = logLevel.ToString(),
                        AutomationId = string.Format(AutomationIds.Shared.SharedFlyoutMenuPage.LogLevelButton, logLevel.Name)
                    };

                    actionSheet.AddSegment(actionSheetSegment);

                    // Info and Debug segments are always shown, while the other levels have their
                    // visibility bound to SpecialFeaturesEnabled.
                    if(logLevel != LogLevel.Info && logLevel != LogLevel.Debug)
                    {
                        actionSheetSegment.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(SpecialFeaturesContext.SpecialFeaturesEnabled), source: SpecialFeaturesContext));
                    }
                }
            }
            return navigation.PushActionsheetAsync(actionSheet, true);
        }

        async Task ExtractDatabase()
        {
            try
            {
                // Uses the static SharedAppUI.Core rather than the injected core field. Any
                // exception here or in the alert call is caught and shown as an error alert.
                await SharedAppUI.Core.BaseStorage.ExtractDatabase();
                navigation.ShowAlert("Database extracted");
            }
            catch (Exception ex)
            {
                await navigation.ShowErrorAlert(ex);
            }
        }

        async Task SetLogLevel(object parameter)
        {
            // Non-string parameters are ignored. If Logger.SetLogLevel throws, the line that
            // resets IsBusy is not reached.
            if (parameter is string logLevelString)
            {
                IsBusy = true;
                await SharedCore.Logging.Logger.SetLogLevel(logLevelString, core.Settings);
                IsBusy = false;
            }
        }


    }
}
