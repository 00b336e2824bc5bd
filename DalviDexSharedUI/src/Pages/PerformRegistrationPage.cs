/*
 * Shows a popup that registers or reactivates the app with a license key and raises
 * RegistrationCompleted or RegistrationFailed when it finishes. Registration starts after the
 * appearing animation ends. While it runs, core status messages are written into the popup's
 * status label. If registration fails because this phone's Bluetooth address is missing, the page
 * sends a help-a-friend request, which the user can abort through the cancel label, and then
 * retries registration once. On success the returned token is stored and applied before the popup
 * closes; on failure an alert is picked by exception type, and then the popup closes.
 */
using System;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Request;
using SharedResources;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Pages;
using SharedUI.Popup;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Request;
using Xamarin.Forms;
using DalviDex.AssistedLiving.Response;
using TellaRen.Exceptions;
using TellaRen.Request;

namespace DalviDexSharedUI.Pages
{
    /// <summary>
    /// Modal popup whose whole job is one registration attempt, plus at most one retry; it cannot
    /// be dismissed by tapping the background.
    /// </summary>
    public class PerformRegistrationPage : AbstractPopupPage
    {
        private const string DEBUG_TAG = "PerformRegistrationPage";
        /// <summary>
        /// Sent as DoReactivationInstead, so the same request either registers or reactivates.
        /// </summary>
        private readonly bool doReactivation;
        private readonly string licenseKey;
        private readonly string phoneName;
        private readonly string phonenumber;
        /// <summary>
        /// Stays null when the caller passes a blank value; the request then sends string.Empty.
        /// </summary>
        private readonly string partnerDeviceID;
        private Label statusLabel;
        private Label abortLabel;
        private Label text1Label;
        /// <summary>
        /// Kept in a field so the cancel label can cancel the running help request; it stays null
        /// until the help flow starts.
        /// </summary>
        private HelpFriendRequesterRequest helpFriendRequesterRequest;
        /// <summary>
        /// Set only by the QR-code constructor and sent as RegistrationConfiguration; with the
        /// other constructor it is null.
        /// </summary>
        private readonly ScanRegistrationQRCodeResponse scanRegistrationQRCodeResponse;
        private ActivityIndicator spinnerImage;
        /// <summary>
        /// Prevents a second registration run if the appearing animation completes again for the
        /// same page.
        /// </summary>
        private bool hasStartedRegistration;

        /// <summary>
        /// Raised on the main thread after the popup has been popped, with the response that
        /// carried the saved token.
        /// </summary>
        public event EventHandler<ApplicationRegistrationResponse> RegistrationCompleted;
        /// <summary>
        /// Raised on the main thread after the popup has been popped; it also receives the silent
        /// cancellation exception.
        /// </summary>
        public event EventHandler<Exception> RegistrationFailed;

        /// <summary>
        /// Builds the whole UI here so the labels and spinner exist before registration code
        /// touches them.
        /// </summary>
        public PerformRegistrationPage(string licenseKey, string phoneName, string phonenumber, string partnerDeviceID = null, bool doReactivation = false)
        {
            AutomationId = AutomationIds.DalviDexShared.PerformRegistrationPage.Page;

            this.licenseKey = licenseKey;
            this.phoneName = phoneName;
            this.phonenumber = phonenumber;
            this.doReactivation = doReactivation;

            // Whitespace-only IDs count as absent, so the request never carries a blank partner
            // ID.
            if (!string.IsNullOrWhiteSpace(partnerDeviceID))
            {
                this.partnerDeviceID = partnerDeviceID;
            }

            // The popup may only close through the success or failure paths of
            // RegistrationProccess.
            CloseWhenBackgroundIsClicked = false;
            Animation = new UserAnimation();

            Grid informationScreen = GetInformationScreen();
            var frame = SharedControls.GetFrame(informationScreen);
            frame.Margin = SharedStyles.GetThickness32(left: true, top: false, right: true, bottom: false);
            frame.HorizontalOptions = LayoutOptions.FillAndExpand;
            frame.VerticalOptions = LayoutOptions.Center;
            Content = frame;
        }

        /// <summary>
        /// QR-code path: device name and phone number come from the scan, with no partner ID and no
        /// reactivation.
        /// </summary>
        public PerformRegistrationPage(ScanRegistrationQRCodeResponse response)
            : this(response.LicenseKey, response.DeviceName, response.DevicePhonenumber)
        {
            scanRegistrationQRCodeResponse = response;
        }

        /// <summary>
        /// Subscribed only while RegistrationProccess runs, and shows each core status message in
        /// the status label.
        /// </summary>
        private void Core_CoreStatusUpdate(string message, bool showCancel, int progress)
        {
            statusLabel.Text = message;
        }

        private Grid GetInformationScreen()
        {
            Grid grid = SharedControls.GetMainGrid();
            grid.Margin = SharedStyles.GetThickness16();
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.VerticalOptions = LayoutOptions.Center;
            grid.BackgroundColor = Color.Transparent;

            // Four auto-height rows in one full-width column hold the status, help text, spinner
            // and cancel label, in that order.
            grid.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }
            };
            grid.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) },
            };

            statusLabel = SharedControls.GetLabelCenter(SharedResource.TextRegisterRegistering, NamedSize.Medium);
            statusLabel.Margin = SharedStyles.GetThickness08();
            // IsRunning is already true, so later code only has to toggle IsVisible to show a
            // spinning indicator.
            spinnerImage = new ActivityIndicator
            {
                IsVisible = false,
                Color = SharedStyles.PrimaryTextColor,
                IsRunning = true,
                IsEnabled = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                WidthRequest = 50,
                Margin = SharedStyles.GetThickness08()
            };
            text1Label = SharedControls.GetLabel(SharedResource.TextHelpAFriendOtherDevice, NamedSize.Small);
            text1Label.IsVisible = false;

            // Visible only while the help-a-friend request is pending, where tapping it calls
            // AbortLabel_Clicked.
            abortLabel = SharedControls.GetLabelRight(SharedResource.ButtonCancel, NamedSize.Medium, 0, SharedStyles.BlueMonday);
            abortLabel.IsVisible = false;
            abortLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(AbortLabel_Clicked)
            });

            grid.Children.Add(statusLabel, 0, 0);
            grid.Children.Add(text1Label, 0, 1);
            grid.Children.Add(spinnerImage, 0, 2);
            grid.Children.Add(abortLabel, 0, 3);

            return grid;
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            await base.OnAppearingAnimationEndAsync();

            // The flag is set inside RegistrationProccess before its first await, so a repeated
            // call cannot start a second run.
            if (!hasStartedRegistration)
            {
                await RegistrationProccess();
            }
        }

        private async Task RegistrationProccess()
        {
            OnAppearing();
            hasStartedRegistration = true;

            AbstractDalviDexSharedUI.Core.CoreStatusUpdate += Core_CoreStatusUpdate;

            // DoRegistreation catches every exception, so a failure arrives as status.Exception
            // instead of being thrown.
            var status = await DoRegistreation();

            var exception = status.Exception;

            // A missing Bluetooth address of this phone is the only error that triggers the
            // help-a-friend flow; the registration is retried at most once, and only if that flow
            // returned no exception.
            if (exception is AssistedLivingException assistedLivingException && assistedLivingException.GetEnumErrorCode() == AssistedLivingErrorCode.MissingLocalBluetoothAddress)
            {
                exception =await GetHelpWithBluetoothAddress();

                if (exception == null)
                {
                    status = await DoRegistreation();
                    exception = status.Exception;
                }
            }

            AbstractDalviDexSharedUI.Core.CoreStatusUpdate -= Core_CoreStatusUpdate;

            // Success is decided only by a non-null response, not by the absence of an exception.
            if (status.RegistrationResponse != null)
            {
                string token = status.RegistrationResponse.Token;
                // The token is saved and applied before the popup is closed and
                // RegistrationCompleted fires, so handlers can rely on it.
                await AppStorage.SaveToken(token);
                await SharedAppUI.AppToken(true);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await SharedAppUI.Current.NavigationService.PopPopupAsync();
                    Logger.Debug(DEBUG_TAG, "Registration was successfull, moving on...");
                    RegistrationCompleted?.Invoke(this, status.RegistrationResponse);
                });
            }
            else
            {
                // Covers the case where there is neither a response nor an exception, so the alert
                // and the event always get a non-null exception.
                exception ??= new SharedCoreException(SharedCoreErrorCode.RenritoRegistrationFailed);

                // TellaRenException gets no alert here; this includes the cancellation produced
                // when the user aborts the help request, so a cancel closes the popup silently.
                if (exception is TellaRenException)
                {
                }
                else if (exception is DigitalKeyException digitalKeyException)
                {
                    // The four connection-related codes share one generic connection-failed
                    // message; any other digital key code shows the exception itself.
                    switch (digitalKeyException.GetEnumErrorCode())
                    {
                        case DigitalKeyErrorCode.ServiceConnectionError:
                        case DigitalKeyErrorCode.WebRTCOfferPackageInvalid:
                        case DigitalKeyErrorCode.ServerError:
                        case DigitalKeyErrorCode.ConnectionRefused:
                            await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, SharedResource.TextConnectionFailed);
                            break;
                        default:
                            await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exception);
                            break;
                    }

                    Logger.Error(DEBUG_TAG, $"AssistedLivingException when performing registration: {exception.Message}", exception);
                }
                else
                {
                    await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exception);
                }

                // The popup is closed and the event raised only after any alert has been awaited.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await SharedAppUI.Current.NavigationService.PopPopupAsync();
                    RegistrationFailed?.Invoke(this, exception);
                });
            }
        }

        /// <summary>
        /// Returns null only when the helper device supplied an address, which is the single case
        /// where the caller retries registration.
        /// </summary>
        private async Task<Exception> GetHelpWithBluetoothAddress()
        {
            Exception exception = null;

            text1Label.IsVisible = true;
            abortLabel.IsVisible = true;

            try
            {
                helpFriendRequesterRequest = new HelpFriendRequesterRequest();
                HelpFriendResponse helpFriendResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<HelpFriendRequesterRequest, HelpFriendResponse>(helpFriendRequesterRequest);

                // An empty address without cancellation returns the original error code, so the
                // caller does not retry and shows the normal error alert.
                if (string.IsNullOrEmpty(helpFriendResponse.LocalDeviceAddress) && !helpFriendResponse.HasBeenCancelled)
                {
                    return new AssistedLivingException(AssistedLivingErrorCode.MissingLocalBluetoothAddress);
                }

                if (helpFriendResponse.HasBeenCancelled)
                {
                    // Turned into a TellaRenException so that RegistrationProccess closes the
                    // popup without an alert.
                    exception = new TellaRenException(TellaRenErrorCode.RequestWasCancelled);
                }
            }
            catch (TellaRenException e)
            {
                exception = e;
                Logger.Error(DEBUG_TAG, $"RenritoSharedCoreException during HelpFriendRequesterRequest. Exception: {e}", e);
            }
            catch (Exception e)
            {
                exception = e;
                Logger.Error(DEBUG_TAG, $"Exception during HelpFriendRequesterRequest. Exception: {e}", e);
            }
            finally
            {
                // Runs on every exit, including the early return, so the help text and cancel
                // label never stay visible.
                text1Label.IsVisible = false;
                abortLabel.IsVisible = false;
            }

            return exception;
        }

        /// <summary>
        /// Changes the UI only when the pending request accepts the cancel; the spinner then shows
        /// until the awaited request returns.
        /// </summary>
        private void AbortLabel_Clicked()
        {
            if (helpFriendRequesterRequest != null && helpFriendRequesterRequest.Cancel())
            {
                 text1Label.IsVisible = false;
                 abortLabel.IsVisible = false;
                 spinnerImage.IsVisible = true;
            }
        }

        /// <summary>
        /// Never throws. Both catch blocks only record and log the exception, and the spinner is
        /// hidden again before returning.
        /// </summary>
        private async Task<RegistrationStatus> DoRegistreation()
        {
            Exception exception = null;
            ApplicationRegistrationResponse activationResponse = null;

            spinnerImage.IsVisible = true;
            try
            {
                // The cast sits inside the try, so a Core of another type ends up as a caught
                // exception in the status, not a crash.
                activationResponse = await ((SharedCore.Core)AbstractDalviDexSharedUI.Core).ProcessRequest<ApplicationRegistrationRequest, ApplicationRegistrationResponse>(new ApplicationRegistrationRequest
                {
                    DoReactivationInstead = doReactivation,
                    PhoneNumber = phonenumber,
                    DeviceName = phoneName,
                    LicenseKey = licenseKey,
                    PartnerDeviceId = partnerDeviceID ?? string.Empty,
                    RegistrationConfiguration = scanRegistrationQRCodeResponse
                });
            }
            catch (TellaRenException e)
            {
                exception = e;
                Logger.Error(DEBUG_TAG, $"RenritoSharedCoreException during license registration, Message: {e}", e);
            }
            catch (Exception e)
            {
                exception = e;
                Logger.Error(DEBUG_TAG, $"Exception during license registration, Message: {e}", e);
            }
            spinnerImage.IsVisible = false;
            return new RegistrationStatus { Exception = exception, RegistrationResponse = activationResponse };
        }

        /// <summary>
        /// Nothing is preloaded; all work starts from OnAppearingAnimationEndAsync.
        /// </summary>
        public override Task InitializePage() => Task.CompletedTask;

        public override void CleanUpPage()
        {
        }
        /// <summary>
        /// Result of one registration attempt: a non-null RegistrationResponse means success,
        /// otherwise Exception explains the failure.
        /// </summary>
        internal class RegistrationStatus
        {
            internal Exception Exception { get; set; }
            internal ApplicationRegistrationResponse RegistrationResponse { get; set; }
        }
    }
}
