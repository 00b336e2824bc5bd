/*
 * Shows a startup screen while the shared core resumes and initializes, then replaces itself with
 * the main page. OnAppearing drives the sequence. It subscribes to the core's status event so
 * progress messages reach the label built by CreateLayout, asks the core to resume, starts an
 * allowed-versions update without awaiting it, and sends an InitRequest only when the core reports
 * init as not done. Core exceptions decide between alerting and retrying through ReDoOnAppearing,
 * going on to registration, exiting the app, or showing an error. The isRunning flag stops a
 * second OnAppearing from starting while one is still awaiting.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedResources.AutomationIds;
using SharedResources.Images;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Pages;
using Xamarin.Forms;
using TellaRen.Request;
using TellaRen.Response;
using DalviDexPIUI.NativeDependency;
using DalviDexSharedUI;

namespace DalviDexPIUI.Pages
{
	internal class SplashPage : AbstractRenritoPage
	{
		readonly string DEBUG_TAG = "SplashPage";
		/// <summary>
		/// Set while the startup sequence in OnAppearing is under way; a later OnAppearing that
		/// finds it true logs and returns. It is cleared on the error paths, before a retry, and
		/// after navigating to MainPage.
		/// </summary>
		bool isRunning;

		/// <summary>
		/// This is for us to see some feedback on the screen
		/// </summary>
		Label statusLabel = new Label();
		/// <summary>
		/// Constructor!
		/// </summary>
		public SplashPage() : base(false, false)
		{
			//setup of page
			NavigationPage.SetBackButtonTitle(this, SharedResource.TextNavigationBack);
			// The splash is shown full-screen over the background image, with no navigation bar or
			// back button.
			NavigationPage.SetHasBackButton(this, false);
			NavigationPage.SetHasNavigationBar(this, false);
			BackgroundImageSource = SharedControls.LoadImageSource(SharedImages.BackgroundImage);
			// AutomationID
			AutomationId = AutomationIds.PI.DigitalKeyManagement.SplashPage.PageId;

			// Content
			Content = CreateLayout();
		}

		/// <summary>
		/// Stacks a six-row grid (top spacer, app icon, app name, spacer, logo, bottom spacer)
		/// above the status label, so status text appears below the branding. Every row has Auto
		/// height, so each row takes its child's size and the spacers fix the gaps at 72, 128 and
		/// 72 units.
		/// </summary>
		Layout CreateLayout()
		{
			// need a new grid
			var grid = SharedControls.GetGrid();
			grid.BackgroundColor = Color.Transparent;
			grid.HeightRequest = 30;
			grid.Padding = SharedStyles.GetThickness16(true, true, true, true);
			// DOC: root grid always needs to be expanded
			grid.VerticalOptions = LayoutOptions.FillAndExpand;
			// Rows
			grid.RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
			};
			grid.ColumnDefinitions = new ColumnDefinitionCollection
			{
				// Only one column, using all space
				new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) },
			};
			// Add spacer in top
			grid.Children.Add(SharedControls.GetSpacer(Color.Transparent, 72), 0, 0);

			grid.Children.Add(SharedControls.LoadImage2(Appearance.DalviDexPIImages.PIIconRounded, 128, 128), 0, 1);
			grid.Children.Add(new Label
			{
				Text = SharedResource.AppNamePI,
				Margin = SharedStyles.GetThickness08(true, true, true, true),
				TextColor = SharedStyles.PidgeonGray,
				FontSize = SharedStyles.GetFontSize(NamedSize.Title, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Center,
			}, 0, 2);
			// Add spacer
			grid.Children.Add(SharedControls.GetSpacer(Color.Transparent, 128), 0, 3);

			Image renritoLogo = SharedControls.LoadImage2(SharedImages.RenritoRenvetecLogo, 0, 0);
			renritoLogo.Margin = SharedStyles.GetThickness16(true, true, true, true);
			renritoLogo.VerticalOptions = LayoutOptions.End;
			renritoLogo.HorizontalOptions = LayoutOptions.Center;
			grid.Children.Add(renritoLogo, 0, 4);
			// Add spacer to bottom to make the Label below the intended grid
			grid.Children.Add(SharedControls.GetSpacer(Color.Transparent, 72), 0, 5);

			// Create status laebl wich should be seen under the grid above
			statusLabel = SharedControls.GetLabelCenter("Startar appen...", NamedSize.Medium, 0, SharedStyles.RenritoBlue, null, FontAttributes.None);
			statusLabel.Margin = new Thickness(16, 48, 16, 48);

			return new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Children =
				{
					grid,
					statusLabel
				},
			};
		}

		/// <summary>
		/// Handler for the core's CoreStatusUpdate event, subscribed in OnAppearing and removed
		/// after navigation; only the message is shown, while showCancel and progress are ignored.
		/// </summary>
		void Core_CoreStatusUpdate(string message, bool showCancel, int progress)
		{
			statusLabel.Text = message;
		}
       
        protected override async void OnAppearing()
        {
            base.OnAppearing();           

			// The flyout swipe gesture is turned off for the whole startup, before the flyout menu
			// is replaced at the end.
			PIUI.Current.FlyoutPage.IsGestureEnabled = false;
            if (isRunning)
            {
                Logger.Warn(DEBUG_TAG, "OnAppearing is already running, returning ");
                return;
            }

            isRunning = true;

			bool completedInit = false;

            // Without a core nothing can load; isRunning stays true here, so later appearances
            // also return at the guard above.
            if (AbstractDalviDexSharedUI.Core == null)
            {
                statusLabel.Text = "Core is missing, unable to continue.";

                Logger.Warn(DEBUG_TAG, "Core is missing, unable to continue.");

                return;
            }

            AbstractDalviDexSharedUI.Core.CoreStatusUpdate += Core_CoreStatusUpdate;

            try
            {
				// A failed resume is not fatal: it is logged and startup continues with the
				// version update and init. Core-defined exceptions log only their error code at
				// Info level; any other exception is logged as an error with its full text.
				try
				{
					ResumeFromSuspensionRequest resumeReq = new ResumeFromSuspensionRequest();
					await AbstractDalviDexSharedUI.Core.ProcessRequest<ResumeFromSuspensionRequest, ResumeFromSuspensionResponse>(resumeReq);
				}
				catch(Exception ex)
				{
					if (ex is TellaRen.Exceptions.TellaRenException)
					{
						Logger.Info(DEBUG_TAG, $"Unable to resume app, due to: {((TellaRen.Exceptions.TellaRenException)ex).GetEnumErrorCode()}");
					}
					else if (ex is SharedCore.Exceptions.SharedCoreException)
					{
						Logger.Info(DEBUG_TAG, $"Unable to resume app, due to: {((SharedCore.Exceptions.SharedCoreException)ex).GetEnumErrorCode()}");
					}
					else
					{
						Logger.Error(DEBUG_TAG, $"Unable to resume app, due exception: {ex}", ex);
					}
				}

				// The returned task is handed to ForgetOrThrow instead of being awaited, so init
				// goes ahead without waiting for the version update to finish.
				AbstractDalviDexSharedUI.Core.ProcessRequest<UpdateAllowedSoftwareVersionsRequest, AllowedSoftwareVersionsResponse>(
					new UpdateAllowedSoftwareVersionsRequest()).ForgetOrThrow();

                // When InitCompleted is already true the InitRequest is skipped and startup goes
                // straight on to navigation.
                if (!AbstractDalviDexSharedUI.Core.InitCompleted)
                {
                    Logger.Info(DEBUG_TAG, "Init was not completed, doing InitRequest");
                    // This is the request will do the heavy loading, since InitCompleted is resumed when app is looking better
                    InitRequest req = new InitRequest { IsIntegration = true, CoreOnlyMode = true };

                    // This will do the actual loading
                    await AbstractDalviDexSharedUI.Core.ProcessRequest<InitRequest, InitResponse>(req);
                }
                else
                {
                    Logger.Info(DEBUG_TAG, "Init was already completed, moving on...");
                }
                
				// Reached only when no exception escaped; this and the CoreNotRegistered case are
				// the only paths that let the navigation block run.
				completedInit = true;
            }
            catch (SharedCore.Exceptions.SharedCoreException ex)
            {
                // Any SharedCoreException code other than the three handled here is shown as an
                // error and isRunning is cleared, so a later OnAppearing can try startup again.
                if (ex.GetEnumErrorCode() == SharedCoreErrorCode.BluetoothIsNotEnabledOrIsNotPresent)
                {
                    Logger.Warn(DEBUG_TAG, "Bluetooth was not enabled");

                    await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(this, SharedResource.TextBluetoothNotEnabledMessage, SharedResource.TextBluetoothNotEnabledTitle);

                    // This is an ugly hack, but for now we will run again
                    ReDoOnAppearing();
                    // ReDoOnAppearing starts a new, unawaited run of OnAppearing; returning here
                    // ends this run so that only the new one can reach navigation.
                    return;
                }
                else if (ex.GetEnumErrorCode() == SharedCoreErrorCode.CoreNotRegistered)
                {
                    Logger.Warn(DEBUG_TAG, "Core is not registered, this CAN be okay if it is first startup after install. Before PartnerApp has triggered Registration.");
                    // Counted as a successful startup, so navigation continues; AppState is then
                    // picked from InitCompleted below, which gives RegistrationStarted when init
                    // has not completed.
                    completedInit = true;
                }
                else if (ex.GetEnumErrorCode() == SharedCoreErrorCode.SystemClockIsNotAutomatic)
                {
                    Logger.Warn(DEBUG_TAG, "Automatic time was not enabled");

                    // The alert joins the exception message and the automatic-time guidance, with
                    // a blank line between them.
                    await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(this, ex.Message + Environment.NewLine + Environment.NewLine + SharedResource.TextVerifyDeviceAutomaticTime, SharedResource.TextVerifyDeviceAutomaticTimeTitle);

                    // This is an ugly hack, but for now we will run again
                    ReDoOnAppearing();
                    return;
                }
                else
                {
                    Logger.Error(DEBUG_TAG, $"Unhandled SharedCoreException: {ex}", ex);
                    statusLabel.Text = "SharedCoreException: " + ex.Message;
                    await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex);
                    isRunning = false;
                    return;
                }
            }
			catch (TellaRen.Exceptions.TellaRenException ex)
			{
				// An out-of-date app shows the message and then exits through the native helper.
				// completedInit is still false here, so even if ExitApplication returns, the
				// navigation block below is skipped.
				if(ex.GetEnumErrorCode() == TellaRen.Exceptions.TellaRenErrorCode.SoftwareOutOfDate)
				{
					statusLabel.IsVisible = false;
					await SharedUI.SharedAppUI.Current.NavigationService.ShowAlert(this, ex.Message);
					DependencyService.Get<SharedCore.Device.INativeImplementations>().ExitApplication();
				}
				else
				{
					Logger.Error("SplashPage", $"Unhandled RenritoException: {ex}", ex);
					statusLabel.Text = "RenritoException: " + ex.Message;
					await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex);
					isRunning = false;
					return;
				}
			}
            catch (Exception ex)
            {
                Logger.Error("SplashPage", $"Unknown Exception: {ex}", ex);
                // The label shows the full exception text, stack trace included, and not just the
                // message.
                statusLabel.Text = "Exception: " + ex.ToString();
				await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex);
				isRunning = false;
                return;
            }

            // The flyout menu is replaced before the root page changes, and AppState is set from
            // InitCompleted: HomeScreenShowing when init is done, otherwise RegistrationStarted.
            if (completedInit)
            {
                Logger.Info(DEBUG_TAG, "Moving to FirstPage...");
				
				PIUI.Current.FlyoutPage.Flyout = new DalviDexPIUI.Pages.Flyout.FlyoutMenuPage();
                if (AbstractDalviDexSharedUI.Core.InitCompleted)
                {
                    PIUI.Current.AppState = AppState.HomeScreenShowing;
                }
                else
                {
                    PIUI.Current.AppState = AppState.RegistrationStarted;
                }
                // MainPage.InitializePage is awaited before SetRootPage, so the page is set up
                // before it is shown.
                MainPage page = new MainPage();
				await page.InitializePage();
                
                // Then we navigate to the real page
                await SharedAppUI.Current.NavigationService.SetRootPage(page);
                // After isRunning is cleared, the status handler is detached so later core updates
                // no longer touch this page's label, and the native side is then told that init is
                // complete.
                isRunning = false;

                // Clean up events
                AbstractDalviDexSharedUI.Core.CoreStatusUpdate -= Core_CoreStatusUpdate;

                // Tell the native world we are ready
                DependencyService.Get<IXOnePINativeHelpers>()?.CoreInitCompleted();
            }
        }

        /// <summary>
        /// isRunning must be cleared first, or the guard at the top of OnAppearing would return at
        /// once. OnAppearing is async void, so this call does not wait for the new run.
        /// </summary>
        void ReDoOnAppearing()
        {
            isRunning = false;
            OnAppearing();
        }

        /// <summary>
        /// Only logs, because the layout is built in the constructor and all loading happens in
        /// OnAppearing.
        /// </summary>
        public override Task InitializePage()
        {
            Logger.Info(DEBUG_TAG, "Page is initializing");
			return Task.CompletedTask;
        }

        public override void CleanUpPage()
        {
        }

    }
}
