/*
 * Runs a guided firmware upgrade for one lock as a popup, built as a state machine. The current
 * step lives in CurrentFirmwareUpgradeState, and every transition goes through
 * LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged, which resets the shared widgets and then
 * redraws the header, image, texts and buttons for the new step. InitializePage must run before
 * any user input: it loads the lock and its critical firmware file, fills the one-tile device
 * repeater and enters UpgradeAvailable. After that, the accept and cancel buttons, the three
 * light-status buttons, lock and unlock taps, and the states and progress reported by the upgrade
 * request all choose the next step from the current one. Each outcome ends with a report request,
 * an analytics event, FirmwareUpgradeCompleted or FirmwareUpgradeFailed, and the popup being
 * popped; elapsed seconds are measured from sequenzeStartedAt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalviDexSharedUI.Appearance;
using DalviDexSharedUI.CustomControls;
using DalviDexSharedUI.CustomControls.Repeaters.DeviceControlRepeater;

using FFImageLoading.Forms;

using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Time;

using SharedResources.Styles;

using SharedUI;
using SharedUI.Controls.Buttons;
using SharedUI.Pages;
using SharedUI.Popup;

using Xamarin.Forms;

using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;

using AutomationIds = SharedResources.AutomationIds.AutomationIds;
using Color = Xamarin.Forms.Color;
using GridExtension = SharedUI.Helpers.GridExtension;
using Label = Xamarin.Forms.Label;
using SharedResources.Resources;
using Span = Xamarin.Forms.Span;


namespace DalviDexSharedUI.Pages;

public class PerformFirmwareUpgradePopup : AbstractPopupPage
   {
      /// <summary>
      /// Tag passed to every Logger call in this class so its log lines can be grouped together.
      /// </summary>
      private const   string             DEBUG_TAG = "PerformFirmwareUpgradePopup";

      /// <summary>
      /// Busy indicator placed in the same grid row as stateImage so the two overlay each other. It
      /// is created running but hidden.
      /// </summary>
      private readonly ActivityIndicator spinnerImage;
      /// <summary>
      /// headerLabel, text1Label and text2Label are assigned in GetInformationScreen, so that
      /// method must run before any state handler writes to them.
      /// </summary>
      private          Label             headerLabel;
      private          Label             text1Label;
      private          Label             text2Label;
      private          BoxView           headerLine;
      private readonly CachedImage       stateImage;
      /// <summary>
      /// Guard shared by the lock and unlock handlers. While one ControlLock call is awaiting,
      /// further taps on the tile are ignored instead of sending a second command.
      /// </summary>
      private          bool              lockControlInProgress;

      /// <summary>
      /// Lock id given to the constructor. It is used to fetch the lock, as the target of the
      /// lock/unlock command, and to recognise the lock again during rediscovery in VerifyLock.
      /// </summary>
      private readonly string                                           lockIdToUpgrade;
      /// <summary>
      /// Client ids sent with every request this popup makes. Only the first one is used when the
      /// device tile is built.
      /// </summary>
      private readonly List<string>                                     selectedClientIds;
      /// <summary>
      /// Null until InitializePage has loaded it. DoUpgrade, the two end methods and the layout
      /// setups all dereference it, so they rely on InitializePage having completed.
      /// </summary>
      private          Lock                                             lockToUpgrade;
      /// <summary>
      /// Set from the critical-firmware response in InitializePage, which throws if the response
      /// has no file. After a successful initialisation it is never null.
      /// </summary>
      private          FirmwareFile                                     selectedFirmwareFile;
      private          DeviceControlRepeater                            deviceControlLayout;
      private          Button                                           actionCompleteButton;
      private          Button                                           actionCancelButton;
      private          Grid                                             lockLightButtonLayout;
      /// <summary>
      /// Kept in a field so DiscoverLock_DiscoveredObject can cancel the running discovery as soon
      /// as the target lock shows up.
      /// </summary>
      private          DiscoverLocksRequest                             discoverLockRequest;

      /// <summary>
      /// Written only by the state-changed handler. It holds the enum's default value until
      /// InitializePage sets UpgradeAvailable.
      /// </summary>
      public FirmwareUpgradeState CurrentFirmwareUpgradeState { get; private set; }
      /// <summary>
      /// Captured at every transition just before the current state is overwritten. It stays null
      /// until the first transition, and a null nullable enum formats as an empty string in the
      /// analytics dictionaries.
      /// </summary>
      private FirmwareUpgradeState? previousFirmwareUpgradeState = null;
      /// <summary>
      /// Start time used for every SecondsTaken analytics value. It is set when the appearing
      /// animation finishes and keeps DateTime's default value until then.
      /// </summary>
      private           DateTime       sequenzeStartedAt  = default;

      /// <summary>
      /// Raised only from EndCriticalFirmwareUpgradeWithSuccess, before the popup is popped. This
      /// includes the partial success taken after an unknown MAC address.
      /// </summary>
      public event EventHandler FirmwareUpgradeCompleted;
      /// <summary>
      /// Raised when the user declines the upgrade, when a soft-failed lock test succeeds, and from
      /// EndCriticalFirmwareUpgradeWithFailure. Only that last path raises the event before
      /// popping; the other paths pop first.
      /// </summary>
      public event EventHandler FirmwareUpgradeFailed;

      /// <summary>
      /// Convenience constructor for a single client. It wraps the id in a one-element list and
      /// passes it to the list constructor.
      /// </summary>
      public PerformFirmwareUpgradePopup(string lockId,
                                         string clientId) : this(lockId,
                                                                 new List<string> { clientId })
         {
         }

      /// <summary>
      /// Builds only the widgets. No data is loaded and no state is set here, so all labels are
      /// empty and both buttons are hidden until InitializePage enters the first state.
      /// </summary>
      public PerformFirmwareUpgradePopup(string       lockId,
                                         List<string> clientIds)
         {
         // Stable identifier that UI automation can use to find the popup.
         this.AutomationId = AutomationIds.DalviDexShared.PerformFirmwareUpgradePopup.Popup;

         this.lockIdToUpgrade   = lockId;
         this.selectedClientIds = clientIds;

         // Created with IsRunning set but IsVisible false, so it animates only once something
         // makes it visible.
         spinnerImage = new ActivityIndicator
            {
               IsVisible  = false,
               Color      = SharedStyles.PrimaryTextColor,
               IsRunning  = true,
               IsEnabled  = true,
               VerticalOptions = LayoutOptions.FillAndExpand,
               HorizontalOptions = LayoutOptions.FillAndExpand,
               Margin = SharedStyles.GetThickness08()
            };

         // Placeholder picture shown until the first state handler chooses a state-specific image.
         this.stateImage = SharedControls.LoadImage(DalviDexSharedImages.LockAppCommunicationImage);
         this.stateImage.HorizontalOptions = LayoutOptions.FillAndExpand;
         this.stateImage.VerticalOptions   = LayoutOptions.FillAndExpand;
         this.stateImage.Margin            = new Thickness(0, 8, 0, 8);
         this.stateImage.Aspect            = Aspect.AspectFill;

         // Animation applied by the popup base class when the popup is shown and hidden.
         this.Animation = new UserAnimation();

         // Must come after stateImage and spinnerImage are created, because GetInformationScreen
         // adds both of them to the grid.
         Grid informationScreen = this.GetInformationScreen();

         // The content grid is wrapped in a frame and centred vertically, so the popup sizes to
         // its content rather than filling the screen.
         var frame = SharedControls.GetFrame(informationScreen);
         frame.Margin                = SharedStyles.GetThickness32(true, false, true, false);
         frame.HorizontalOptions     = LayoutOptions.FillAndExpand;
         frame.VerticalOptions = LayoutOptions.Center;
         this.Content                = frame;
         }

      /// <summary>
      /// Creates every label, button and sub-layout that the state handlers later show, hide and
      /// fill, and stacks them in a single column. Each widget is placed in its own row except
      /// stateImage and spinnerImage, which share one row.
      /// </summary>
      private Grid GetInformationScreen()
         {
         Grid informationScreen = SharedControls.GetMainGrid();
         informationScreen.Margin            = SharedStyles.GetThicknessNone();
         informationScreen.HorizontalOptions = LayoutOptions.FillAndExpand;
         informationScreen.VerticalOptions = LayoutOptions.Center;
         informationScreen.BackgroundColor   = SharedStyles.BackgroundColor;
         // Auto-height rows collapse to the height of their content. A row whose only child is
         // hidden therefore takes no space, which is how each state trims the popup to the widgets
         // it needs.
         informationScreen.RowDefinitions    = new RowDefinitionCollection
            {
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
            };
         // A single star column that takes the full width of the frame.
         informationScreen.ColumnDefinitions = new ColumnDefinitionCollection
            {
               new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) }
            };

         // Horizontal container holding only the header label, placed in row 0.
         StackLayout messages = SharedControls.GetStackLayout();
         messages.Orientation = StackOrientation.Horizontal;

         headerLabel = SharedControls.GetLabel(
                                               string.Empty,
                                               NamedSize.Large);
         headerLabel.Margin                 = new Thickness(16, 16, 16, 8);
         headerLabel.HorizontalOptions      = LayoutOptions.StartAndExpand;
         headerLabel.VerticalOptions        = LayoutOptions.CenterAndExpand;
         headerLabel.VerticalTextAlignment  = TextAlignment.Center;
         messages.Children.Add(headerLabel);

         // Thin separator that is hidden by default. It is shown only in the states that also hide
         // stateImage, so it takes the picture's place under the header.
         this.headerLine = SharedControls.GetLineHorizontal(height: 1);
         this.headerLine.Margin = new Thickness(0, 8, 0, 8);

         text1Label = SharedControls.GetLabel(
                                              string.Empty,
                                              NamedSize.Medium);
         text1Label.Margin = new Thickness(16, 8, 16, 16);

         // Second text line whose default colour is orange. SetTexts sets the colour again every
         // time it shows text, using orange unless told otherwise.
         text2Label = SharedControls.GetLabel(
                                              string.Empty,
                                              NamedSize.Medium,
                                              textColor: SharedStyles.RoadConeOrange);
         text2Label.Margin = new Thickness(16, 0, 16, 16);

         // Repeater that shows the single lock tile built in InitializePage. It is visible only in
         // TestingLockOperation and FinalStateSoftFailed, where its lock and unlock taps run
         // ControlLock to test the lock.
         this.deviceControlLayout                 = new DeviceControlRepeater(0);
         this.deviceControlLayout.BackgroundColor = SharedStyles.BackgroundColor;
         this.deviceControlLayout.Padding         = new Thickness(0, 0, 0, 16);
         this.deviceControlLayout.UnlockEvent += this.DeviceControlLayout_UnlockEvent;
         this.deviceControlLayout.LockEvent += this.DeviceControlLayout_LockEvent;
         this.deviceControlLayout.IsVisible = false;

         // Accept button. Its text, colour and visibility are set by SetButtons, and its click
         // handler decides what to do from the current state rather than from the button's label.
         this.actionCompleteButton = new RenritoButton
            {
               TextColor         = SharedStyles.PrimaryTextColorLight,
               BackgroundColor   = SharedStyles.BlueMonday,
               Margin            = new Thickness(16, 0, 16, 16),
               HorizontalOptions = LayoutOptions.FillAndExpand,
               IsVisible         = false,
               AutomationId      = AutomationIds.DalviDexShared.PerformFirmwareUpgradePopup.CompleteButton
            };
         this.actionCompleteButton.Clicked += this.ActionCompleteButton_Clicked;

         // Cancel button. Its left margin is 16 and its right margin 0, because it sits to the
         // left of the accept button in the same row.
         this.actionCancelButton = new RenritoButton
            {
               BackgroundColor   = SharedStyles.DirtyWhite,
               Margin            = new Thickness(16, 0, 0, 16),
               HorizontalOptions = LayoutOptions.FillAndExpand,
               BorderColor       = SharedStyles.JackBlack87,
               BorderWidth       = 1,
               IsVisible         = false,
               AutomationId      = AutomationIds.DalviDexShared.PerformFirmwareUpgradePopup.CancelButton
            };
         this.actionCancelButton.Clicked += this.ActionCancelButton_Clicked;

         // The cancel button is added first, so it appears on the left and the accept button on
         // the right.
         StackLayout actionButtons = SharedControls.GetStackLayout();
         actionButtons.Orientation       = StackOrientation.Horizontal;
         actionButtons.HorizontalOptions = LayoutOptions.FillAndExpand;
         actionButtons.Children.Add(this.actionCancelButton);
         actionButtons.Children.Add(this.actionCompleteButton);

         // Green button the user taps to report that the lock shows a solid light. Its click moves
         // the flow to UserAdvisedTowardsLockNotResponding.
         var solidLightColor = SharedStyles.PayDayGreen;
         var lockLightButtonWithCheck = new RenritoImageButton(
                                                               SharedResource.TextLockButtonSolidLight,
                                                               SharedResource.TextLockButtonGreenOrRed,
                                                               solidLightColor,
                                                               image: SharedControls.LoadImageSource(DalviDexSharedImages.ButtonGreenLightImage))
            {
               BackgroundColor   = SharedStyles.DirtyWhite,
               HorizontalOptions = LayoutOptions.FillAndExpand,
               AutomationId = AutomationIds.DalviDexShared.PerformFirmwareUpgradePopup.SolidLightButton
            };
         lockLightButtonWithCheck.Clicked += this.LockSolidLightButton_Clicked;

         // Button for reporting that the lock shows no light. Its click moves the flow to
         // FinalStateSoftFailed, where the user can test the lock again.
         var lockLightButtonNo = new RenritoImageButton(
                                                        SharedResource.TextLockButtonNoLight,
                                                        tertiaryText: "",
                                                        textColor: SharedStyles.PrimaryTextColor,
                                                        image: SharedControls.LoadImageSource(DalviDexSharedImages.ButtonNoLightImage))
            {
               BackgroundColor   = SharedStyles.DirtyWhite,
               HorizontalOptions = LayoutOptions.FillAndExpand,
               AutomationId = AutomationIds.DalviDexShared.PerformFirmwareUpgradePopup.NoLightButton
            };
         lockLightButtonNo.Clicked += this.LockNoLightButton_Clicked;

         var solidUnknownColor = SharedStyles.RoadConeOrange;
         // Button for reporting that the user cannot tell the lock's light state. Its click leads
         // to the locksmith-needed screen.
         var lockLightButtonUnknown = new RenritoImageButton(
                                                             SharedResource.TextLockButtonUnknownLight,
                                                             "",
                                                             textColor: solidUnknownColor,
                                                             image: SharedControls.LoadIconAsSource("\uE950",
                                                                                                    SharedStyles.RoadConeOrange))
            {
               BackgroundColor   = SharedStyles.DirtyWhite,
               HorizontalOptions = LayoutOptions.FillAndExpand,
               AutomationId = AutomationIds.DalviDexShared.PerformFirmwareUpgradePopup.UnknownLightButton
            };
         lockLightButtonUnknown.Clicked += this.LockUnknownLightButton_Clicked;

         // Grid of the three light-status buttons. It is shown only in VerifyLockLockNotFound and
         // TestLockOperationFailed.
         this.lockLightButtonLayout = SharedControls.GetGrid();
         this.lockLightButtonLayout.IsVisible = false;
         this.lockLightButtonLayout.RowDefinitions = new RowDefinitionCollection
            {
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
               new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
            };
         this.lockLightButtonLayout.ColumnDefinitions = new ColumnDefinitionCollection
            {
               new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
               new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
            };
         this.lockLightButtonLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
         // Children.Add with a column and a row puts the solid-light button in column 0 and the
         // no-light button in column 1 of the first row. The unknown-light button is placed
         // through the shared grid helper.
         this.lockLightButtonLayout.Children.Add(lockLightButtonWithCheck, 0, 0);
         this.lockLightButtonLayout.Children.Add(lockLightButtonNo, 1, 0);
         GridExtension.AddChild(this.lockLightButtonLayout, lockLightButtonUnknown, 1, 0, 1, 2);

         // Row order from top to bottom: header, separator, picture (overlaid by the spinner), two
         // text lines, device tile, action buttons, light-status buttons.
         informationScreen.Children.Add(messages, 0, 0);
         informationScreen.Children.Add(this.headerLine, 0, 1);
         informationScreen.Children.Add(this.stateImage, 0, 2);
         informationScreen.Children.Add(this.spinnerImage, 0, 2);
         informationScreen.Children.Add(this.text1Label, 0, 3);
         informationScreen.Children.Add(this.text2Label, 0, 4);
         informationScreen.Children.Add(this.deviceControlLayout, 0, 5);
         informationScreen.Children.Add(actionButtons, 0, 6);
         informationScreen.Children.Add(this.lockLightButtonLayout, 0, 7);

         return informationScreen;
         }

      /// <summary>
      /// Handles the unknown-light choice. It logs the state it was chosen in, sends an analytics
      /// event with the previous and current states, and then calls the transition handler directly
      /// to show the locksmith-needed screen.
      /// </summary>
      private void LockUnknownLightButton_Clicked(object sender,
                                                  object data)
         {
         Logger.Info(DEBUG_TAG, $"User selected UnknownLight during {this.CurrentFirmwareUpgradeState}");

         AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade User has trouble", new Dictionary<string, string>()
         {
            {"PreviousState" , this.previousFirmwareUpgradeState.ToString()},
            {"CurrentState" , this.CurrentFirmwareUpgradeState.ToString()},
            {"ButtonSelected", "Unknown Light"}
         });
         this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.UserAdvisedTowardsUnknownLightButton);
         }

      /// <summary>
      /// Handles the no-light choice. It logs and sends the same analytics event as the other light
      /// buttons, then enters FinalStateSoftFailed, which shows the lock tile so the user can try
      /// to operate the lock.
      /// </summary>
      private void LockNoLightButton_Clicked(object sender,
                                             object item)
         {
         Logger.Info(DEBUG_TAG, $"User selected No Light during {this.CurrentFirmwareUpgradeState}");

         AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade User has trouble", new Dictionary<string, string>()
         {
            {"PreviousState", this.previousFirmwareUpgradeState.ToString()},
            {"CurrentState", this.CurrentFirmwareUpgradeState.ToString()},
            {"ButtonSelected", "No Light"}
         });
         this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.FinalStateSoftFailed);
         }

      /// <summary>
      /// Handles the solid-light choice. It logs and sends the analytics event, then enters
      /// UserAdvisedTowardsLockNotResponding, which shows battery-disconnection instructions with
      /// Done and Cancel buttons.
      /// </summary>
      private void LockSolidLightButton_Clicked(object sender,
                                                object item)
         {
         Logger.Info(DEBUG_TAG, $"User selected Solid Light during {this.CurrentFirmwareUpgradeState}");

         AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade User has trouble", new Dictionary<string, string>()
         {
            {"PreviousState", this.previousFirmwareUpgradeState.ToString()},
            {"CurrentState", this.CurrentFirmwareUpgradeState.ToString()},
            {"ButtonSelected", "Solid Light"}
         });
         this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.UserAdvisedTowardsLockNotResponding);
         }

      /// <summary>
      /// Async void event handler. The flag is checked and set before the first await, so on the UI
      /// thread a second tap arriving while ControlLock runs finds the flag set and does nothing.
      /// </summary>
      private async void DeviceControlLayout_LockEvent(object               sender,
                                                       ItemTappedEventArgs e)
         {
         if (!this.lockControlInProgress)
            {
            this.lockControlInProgress = true;
            await this.ControlLock(lockOperation: LockControlRequestType.Lock);
            this.lockControlInProgress = false;
            }
         }

      /// <summary>
      /// Same guard as the lock handler, sharing the same flag, so a lock tap and an unlock tap
      /// cannot overlap either.
      /// </summary>
      private async void DeviceControlLayout_UnlockEvent(object               sender,
                                                         ItemTappedEventArgs e)
         {
         if (!this.lockControlInProgress)
            {
            this.lockControlInProgress = true;
            await this.ControlLock(lockOperation: LockControlRequestType.Unlock);
            this.lockControlInProgress = false;
            }
         }

      /// <summary>
      /// Sends one lock or unlock command and then chooses the next state from the result and from
      /// the state at that moment. The command counts as successful only if a response came back
      /// that was not cancelled. In TestingLockOperation, success leads to FinalStateSuccess and
      /// failure to VerifyLockOperationSolidLight. In FinalStateSoftFailed, success ends the flow
      /// as failed and failure leads to the still-waiting-for-reboot check. Any other state leads
      /// to TestLockOperationFailed.
      /// </summary>
      private async Task ControlLock(LockControlRequestType lockOperation)
         {
         // Captured by the cancel callback below and overwritten from the response once the
         // request returns.
         var hasBeenCanceled  = false;
         LockControlResponse lockControlResponse = null;

         var req = new ControlClientLockRequest();
         req.ClientIds.AddRange(this.selectedClientIds);

         req.LockId        = this.lockIdToUpgrade;
         req.Token         = await SharedAppUI.AppToken();
         req.Type          = lockOperation;
         // When the user cancels the progress overlay, the callback cancels the request on a
         // thread-pool task, resumes the progress display and shows a cancelling message. Results
         // of a cancelled request are then judged through the response's HasBeenCancelled flag.
         SharedAppUI.Current.NavigationService.ProgressCanceled += async () =>
                                                                   {
                                                                   await Task.Run(() =>
                                                                                  {
                                                                                  req.Cancel();
                                                                                  SharedAppUI.Current.NavigationService.ResumeProgress();
                                                                                  SharedAppUI.Current.NavigationService.SetProgressMessage(SharedResource.ButtonCancelling);
                                                                                  hasBeenCanceled = true;
                                                                                  });
                                                                   };

         // Set only for a DigitalKeyException whose code is UnknownMacAddress. Every other caught
         // exception is just logged and leaves lockControlResponse null, which the branches below
         // treat as a failed test.
         Exception error = null;
         try
            {
            Logger.Info(DEBUG_TAG, $"Testing LockOperation during {this.CurrentFirmwareUpgradeState}");

            // The progress message matches the command: the unlocking text for Unlock and the
            // locking text for Lock.
            await SharedAppUI.Current.NavigationService.ShowProgress(lockOperation == LockControlRequestType.Unlock ? SharedResource.TextLocksmithUnlocking : SharedResource.TextLocksmithLocking);

            lockControlResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<ControlClientLockRequest, LockControlResponse>(request: req);
            hasBeenCanceled     = lockControlResponse.HasBeenCancelled;
            }
         catch (SharedCoreException ae)
            {
            Logger.Error(DEBUG_TAG, $"{nameof(SharedCoreException)} when testing lock after firmware upgrade, Code {ae.ErrorCode}.{ae.MinorErrorCode}. {nameof(Exception)}: {ae}", ae);
            }
         catch (DigitalKeyException ae)
            {
            Logger.Error(DEBUG_TAG, $"AssistedLivingException when testing lock after firmware upgrade, Code {ae.ErrorCode}.{ae.MinorErrorCode}. {nameof(Exception)}: {ae}", ae);
            // An unknown MAC address gets its own path below instead of being treated as a failed
            // test.
            if (ae.GetEnumErrorCode() == DigitalKeyErrorCode.UnknownMacAddress)
               {
               error = ae;
               }
            }
         finally
            {
            // Runs whether the request returned or threw, so the progress overlay is always
            // hidden. The argument is true only when a response arrived and was not cancelled.
            await SharedAppUI.Current.NavigationService.HideProgress(lockControlResponse is not null && !lockControlResponse.HasBeenCancelled);
            }

         if (error != null)
            {
            // With an unknown MAC address the user sees a missing-access alert, and the flow then
            // ends through the success path with wasCompleteSuccess false. In that case no End
            // report is sent, but FirmwareUpgradeCompleted is still raised. The return skips the
            // state branching below.
            if (error is DigitalKeyException dkEx && dkEx.GetEnumErrorCode() == DigitalKeyErrorCode.UnknownMacAddress)
               {
               await SharedAppUI.Current.NavigationService.ShowAlert(this, SharedResource.TextFirmwareUpgradeMissingAccess);
               error = null;
               await this.EndCriticalFirmwareUpgradeWithSuccess(wasCompleteSuccess: false);
               return;
               }
            else
               {
               await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, error);
               }
            }

         // The state is read after the await, so it is the state at the moment the command
         // finished, not when the tap happened.
         if (this.CurrentFirmwareUpgradeState == FirmwareUpgradeState.TestingLockOperation)
            {
            if (lockControlResponse is not null && !lockControlResponse.HasBeenCancelled)
               {
               Logger.Info(DEBUG_TAG, $"Test LockOperation Successfull during {this.CurrentFirmwareUpgradeState}, moving to new state");
               this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.FinalStateSuccess);
               }
            else
               {
               Logger.Info(DEBUG_TAG, $"Test LockOperation FAILED during {this.CurrentFirmwareUpgradeState}, moving to new state");
               this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.VerifyLockOperationSolidLight);
               }
            }
         else if (this.CurrentFirmwareUpgradeState == FirmwareUpgradeState.FinalStateSoftFailed)
            {
            if (lockControlResponse is not null && !lockControlResponse.HasBeenCancelled)
               {
               Logger.Info(DEBUG_TAG, $"Test LockOperation Successfull during {this.CurrentFirmwareUpgradeState}, moving to new state");

               // Whole seconds since the appearing animation ended, truncated by the int cast. For
               // example, a start at 10:00:00 and a finish at 10:12:30.9 give 750.
               var secondsTaken = (int)(TimeManager.GetTimeLocal() - this.sequenzeStartedAt).TotalSeconds;
               AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade Incomplete Lock seems to work after test", new Dictionary<string, string>()
               {
                  {"PreviousState" ,this.previousFirmwareUpgradeState.ToString()},
                  {"CurrentState" ,this.CurrentFirmwareUpgradeState.ToString()},
                  {"SecondsTaken" ,	secondsTaken.ToString()}
               });

               // The popup is popped before FirmwareUpgradeFailed is raised, so subscribers run
               // after it has closed. The lock working only in the soft-failed state is reported
               // as a failed upgrade.
               await SharedAppUI.Current.NavigationService.PopPopupAsync(animate: true);

               this.FirmwareUpgradeFailed?.Invoke(this,
                                                  new EventArgs());
               }
            else
               {
               Logger.Info(DEBUG_TAG, $"Test LockOperation FAILED during {this.CurrentFirmwareUpgradeState}, moving to new state");
               this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.VerifyLockOperationSolidLightIfLockIsStillWaitingForReboot);
               }
            }
         else
            {
            // Reached when the state changed during the await, or when a tap came in any state
            // other than the two test states.
            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.TestLockOperationFailed);
            }
         }

      /// <summary>
      /// Accept handler. It disables the tapped button at once to block double taps; the next
      /// transition re-enables it through SetButtons. The current state decides the action, and
      /// states with no case leave the button disabled until some other transition happens.
      /// </summary>
      private async void ActionCompleteButton_Clicked(object         sender,
                                                      EventArgs e)
         {
         var btn = sender as Button;
         if (btn is not null)
            {
            btn.IsEnabled = false;
            FirmwareUpgradeState? newFirmwareUpgradeState = null;

            switch (this.CurrentFirmwareUpgradeState)
               {
               // The "Now" answer to the upgrade question moves on to the battery-disconnection
               // confirmation.
               case FirmwareUpgradeState.UpgradeAvailable:
                  newFirmwareUpgradeState = FirmwareUpgradeState.UserConfirmedRebootBattey;
                  break;
               // In UserConfirmedRebootBattey the accept button carries the Cancel label (see
               // SetupAcceptBatteryDisconnectIncaseOfTroubleLayout), so tapping it ends the flow
               // as declined.
               case FirmwareUpgradeState.UserConfirmedRebootBattey:
                  Logger.Info(DEBUG_TAG, "User didnt accept to disconnect battey in case of trouble, exiting...");
                  AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade denied by user",
                                                                 new Dictionary<string, string>
                                                                    {{"CurrentStage", this.CurrentFirmwareUpgradeState.ToString()}});
                  await SharedAppUI.Current.NavigationService.PopPopupAsync(animate: true);

                  this.FirmwareUpgradeFailed?.Invoke(this,
                                                     new EventArgs());
                  break;
               // Both the first start and a restart after rediscovery run the same upgrade. Only
               // the first start, from UserAdvisedTowardsRebootBattery, sends the Start report.
               case FirmwareUpgradeState.LockFirmwareUpdatedVerifyingConnection:
                  await this.DoUpgrade();
                  break;
               case FirmwareUpgradeState.UserAdvisedTowardsRebootBattery:
                  await this.DoUpgrade(sendFirmwareStartReport: true);
                  break;
               // After the user confirms the lock reboot, the lock tile is shown so the user can
               // test the lock.
               case FirmwareUpgradeState.FinishingUpgrade:
                  newFirmwareUpgradeState = FirmwareUpgradeState.TestingLockOperation;
                  break;
               // Done on the lock-not-responding instructions restarts the process: the lock is
               // woken if needed and then rediscovered.
               case FirmwareUpgradeState.UserAdvisedTowardsLockNotResponding:
                  newFirmwareUpgradeState = FirmwareUpgradeState.RestartProcess;
                  break;
               case FirmwareUpgradeState.VerifyLockOperationSolidLight:
                  newFirmwareUpgradeState = FirmwareUpgradeState.TestingLockOperation;
                  break;
               // Retry after a failed test while the lock may still be waiting for reboot leads to
               // FinalStateSoftFailed for one more test.
               case FirmwareUpgradeState.VerifyLockOperationSolidLightIfLockIsStillWaitingForReboot:
                  newFirmwareUpgradeState = FirmwareUpgradeState.FinalStateSoftFailed;
                  break;
               // Close on the completed screen ends the flow as a full success.
               case FirmwareUpgradeState.FinalStateSuccess:
                  await this.EndCriticalFirmwareUpgradeWithSuccess();
                  break;
               // OK on the locksmith-needed screen ends the flow as a failure.
               case FirmwareUpgradeState.UserAdvisedTowardsUnknownLightButton:
                  await this.EndCriticalFirmwareUpgradeWithFailure();
                  break;
               }

            // Only cases that set a next state reach this point. Cases that end the flow or start
            // DoUpgrade have already handled their own outcome.
            if (newFirmwareUpgradeState != null)
               {
               Logger.Info(DEBUG_TAG, $"User selected ActionComplete, Transition From {this.CurrentFirmwareUpgradeState} to {newFirmwareUpgradeState}");
               this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(newFirmwareUpgradeState.Value);
               }
            }
         }

      /// <summary>
      /// Cancel handler. Like the accept handler, it disables the button until the next transition
      /// and then acts on the current state.
      /// </summary>
      private async void ActionCancelButton_Clicked(object         sender,
                                                    EventArgs e)
         {
         var btn = sender as Button;
         if (btn is not null)
            {
            btn.IsEnabled = false;
            FirmwareUpgradeState? newFirmwareUpgradeState = null;

            switch (this.CurrentFirmwareUpgradeState)
               {
               // In this state the cancel button carries the Continue label, so tapping it moves
               // on to the upgrade confirmation.
               case FirmwareUpgradeState.UserConfirmedRebootBattey:
                  newFirmwareUpgradeState = FirmwareUpgradeState.UserAdvisedTowardsRebootBattery;
                  break;
               // "Later" on the upgrade question and Cancel on the confirmation both pop the popup
               // and raise FirmwareUpgradeFailed.
               case FirmwareUpgradeState.UpgradeAvailable:
               case FirmwareUpgradeState.UserAdvisedTowardsRebootBattery:
                  Logger.Info(DEBUG_TAG, $"User didnt accept firmware upgrade from state: {this.CurrentFirmwareUpgradeState}, exiting...");
                  AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade denied by user",
                                                                 new Dictionary<string, string>
                                                                    {{"CurrentStage", this.CurrentFirmwareUpgradeState.ToString()}});
                  await SharedAppUI.Current.NavigationService.PopPopupAsync(animate: true);

                  this.FirmwareUpgradeFailed?.Invoke(this,
                                                     new EventArgs());
                  break;
               // Cancel in any of these four states sends the user to the locksmith-needed screen.
               case FirmwareUpgradeState.UserAdvisedTowardsLockNotResponding:
               case FirmwareUpgradeState.VerifyLockOperationSolidLight:
               case FirmwareUpgradeState.LockFirmwareUpdatedVerifyingConnection:
               case FirmwareUpgradeState.VerifyLockOperationSolidLightIfLockIsStillWaitingForReboot:
                  newFirmwareUpgradeState = FirmwareUpgradeState.UserAdvisedTowardsUnknownLightButton;
                  break;
               // These states show no cancel button, because their layouts pass no cancel text to
               // SetButtons, so no action is needed.
               case FirmwareUpgradeState.UserAdvisedTowardsRebootLockLights:
                  break;
               case FirmwareUpgradeState.AboutToStartUpgrade:
                  break;
               case FirmwareUpgradeState.FinishingUpgrade:
                  break;
               case FirmwareUpgradeState.FinalStateSoftFailed:
                  break;
               }

            if (newFirmwareUpgradeState != null)
               {
               Logger.Info(DEBUG_TAG, $"User selected ActionCancel, Transition From {this.CurrentFirmwareUpgradeState} to {newFirmwareUpgradeState}");
               this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(newFirmwareUpgradeState.Value);
               }
            }
         }

      /// <summary>
      /// Ends the flow with Completed. A full success sends the End report as a background request
      /// that is not awaited. Both full and partial success record analytics with SecondsTaken and
      /// the WasCompleteSuccess flag. The event is raised before the popup is popped.
      /// </summary>
      private async Task EndCriticalFirmwareUpgradeWithSuccess(bool wasCompleteSuccess = true)
         {
         Logger.Info(DEBUG_TAG, $"Ending firmware upgrade from state {this.CurrentFirmwareUpgradeState}. UpgradeSuccess was: Sucess");
         var secondsTaken = (int)(TimeManager.GetTimeLocal() - this.sequenzeStartedAt).TotalSeconds;

         if (wasCompleteSuccess)
            {
            var req = new LockFirmwareUpdateReportRequest
               {
                  LockId     = this.lockToUpgrade.ObjectId,
                  ClientIds  = this.selectedClientIds,
                  ReportType = LockFirmwareUpdateReportRequest.LockFirmwareUpdateReportType.End,
                  Token      = await SharedAppUI.AppToken()
               };
            AbstractDalviDexSharedUI.Core.ProcessRequestAsBackgroundTask<LockFirmwareUpdateReportRequest, LockFirmwareUpdateReportResponse>(req).ForgetOrThrow();
            }

         AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade Success",
                                                        new Dictionary<string, string>
                                                           {
                                                              {"PreviousState", this.previousFirmwareUpgradeState.ToString()},
                                                              {"CurrentState", this.CurrentFirmwareUpgradeState.ToString()},
                                                              {"SecondsTaken", secondsTaken.ToString()},
                                                              {"SoftwareBeforeUpgrade", this.lockToUpgrade.SoftwareVersion.ToString()},
                                                              {"WasCompleteSuccess", wasCompleteSuccess.ToString()}
                                                           });

         this.FirmwareUpgradeCompleted?.Invoke(this,
                                               new EventArgs());
         await SharedAppUI.Current.NavigationService.PopPopupAsync(animate: true);
         }

      /// <summary>
      /// Ends the flow as failed. It sends the Failed report as a background request that is not
      /// awaited, records analytics, raises FirmwareUpgradeFailed and then pops the popup.
      /// </summary>
      private async Task EndCriticalFirmwareUpgradeWithFailure()
         {
         Logger.Info(DEBUG_TAG, $"Ending firmware upgrade from state {this.CurrentFirmwareUpgradeState}. UpgradeSuccess was: Failed");
         var secondsTaken = (int)(TimeManager.GetTimeLocal() - this.sequenzeStartedAt).TotalSeconds;
         var req = new LockFirmwareUpdateReportRequest
            {
               LockId     = this.lockToUpgrade.ObjectId,
               ClientIds  = this.selectedClientIds,
               ReportType = LockFirmwareUpdateReportRequest.LockFirmwareUpdateReportType.Failed,
               Token      = await SharedAppUI.AppToken()
            };
         AbstractDalviDexSharedUI.Core.ProcessRequestAsBackgroundTask<LockFirmwareUpdateReportRequest, LockFirmwareUpdateReportResponse>(req).ForgetOrThrow();

         AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("Critical Firmware upgrade Failed",
                                                        new Dictionary<string, string>
                                                           {
                                                              {"PreviousState", this.previousFirmwareUpgradeState.ToString()},
                                                              {"CurrentState", this.CurrentFirmwareUpgradeState.ToString()},
                                                              {"SecondsTaken", secondsTaken.ToString()},
                                                              {"SoftwareBeforeUpgrade", this.lockToUpgrade.SoftwareVersion.ToString()}
                                                           });

         this.FirmwareUpgradeFailed?.Invoke(this,
                                            new EventArgs());
         await SharedAppUI.Current.NavigationService.PopPopupAsync(animate: true);
         }

      /// <summary>
      /// The start time is taken after the appearing animation, so SecondsTaken does not include
      /// the animation.
      /// </summary>
      protected override async Task OnAppearingAnimationEndAsync()
         {
         await base.OnAppearingAnimationEndAsync();
         this.sequenzeStartedAt = TimeManager.GetTimeLocal();
         }

      /// <summary>
      /// Runs the firmware transfer. It first enters AboutToStartUpgrade, which shows the preparing
      /// screen and hides both buttons before any awaits. It may then send the Start report.
      /// Finally it awaits the upgrade request with its state and progress events wired to this
      /// popup, so every state the request reports goes through the same transition handler that
      /// user input uses.
      /// </summary>
      private async Task DoUpgrade(bool sendFirmwareStartReport = false)
         {
         this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.AboutToStartUpgrade);

         try
            {
            if (sendFirmwareStartReport)
               {
               var req = new LockFirmwareUpdateReportRequest
                  {
                     LockId     = this.lockToUpgrade.ObjectId,
                     ClientIds  = this.selectedClientIds,
                     ReportType = LockFirmwareUpdateReportRequest.LockFirmwareUpdateReportType.Start,
                     Token      = await SharedAppUI.AppToken()
                  };
               AbstractDalviDexSharedUI.Core.ProcessRequestAsBackgroundTask<LockFirmwareUpdateReportRequest, LockFirmwareUpdateReportResponse>(req).ForgetOrThrow();
               }

            Logger.Info(DEBUG_TAG, $"Starting firmware upgrade request, LockId: {this.lockToUpgrade.ObjectId} with Firmware: {this.selectedFirmwareFile.Name}");
            var req2 = new LockUpgradeFirmwareRequest
               {
                  FirmwareFile = this.selectedFirmwareFile,
                  LockId       = this.lockToUpgrade.ObjectId,
                  ClientIds    = this.selectedClientIds,
                  Token        = await SharedAppUI.AppToken()
               };
            // Both handlers stay attached for as long as the request runs. Progress is applied
            // only while the state is UpgradingLock.
            req2.FirmwareUpgradeStateChanged  += this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged;
            req2.FirmwareTransferProgressChanged += this.LockUpgradeFirmwareRequest_FirmwareTransferProgressChanged;

            await AbstractDalviDexSharedUI.Core.ProcessRequest<LockUpgradeFirmwareRequest, LockUpgradeFirmwareResponse>(request: req2);
            Logger.Info(DEBUG_TAG, $"Firmware upgrade Completed, LockId: {this.lockToUpgrade.ObjectId} with Firmware: {this.selectedFirmwareFile.Name}");
            }
         catch (SharedCoreException ae)
            {
            Logger.Error(DEBUG_TAG, $"{nameof(SharedCoreException)} during firmware upgrade request: {ae}", ae);
            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.TestLockOperationFailed);
            }
         catch (DigitalKeyException ae)
            {
            Logger.Error(DEBUG_TAG, $"AssistedLivingException during firmware upgrade request: {ae}", ae);
            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.TestLockOperationFailed);
            }
         catch (Exception ex)
            {
            Logger.Error(DEBUG_TAG, $"{nameof(Exception)} during firmware upgrade request: {ex}", ex);
            await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex, SharedResource.TextError);
            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.TestLockOperationFailed);
            }
         }

      /// <summary>
      /// Progress only updates the text while in UpgradingLock; progress that arrives in any other
      /// state is dropped. percentComplete is passed as the second format argument of both templates.
      /// </summary>
      private void LockUpgradeFirmwareRequest_FirmwareTransferProgressChanged(int      percentComplete,
                                                                              TimeSpan timeLeft)
         {
         if (this.CurrentFirmwareUpgradeState == FirmwareUpgradeState.UpgradingLock)
            {
            // At 60 seconds or more the minutes template is used, with whole minutes truncated: 90
            // seconds shows 1 minute and 59.9 seconds shows 59 seconds. The percentage is passed
            // the same way to both templates.
            if (timeLeft.TotalSeconds >= 60)
               {
               this.text2Label.Text = string.Format(SharedResource.TextFirmwareUpgradeTransferingTimeLeftMin, (int)timeLeft.TotalMinutes, percentComplete);
               }
            else
               {
               this.text2Label.Text = string.Format(SharedResource.TextFirmwareUpgradeTransferingTimeLeftSec, (int)timeLeft.TotalSeconds, percentComplete);
               }
            }
         }

      /// <summary>
      /// Central transition. It records the previous state, stores the new one and resets the
      /// shared widgets to a baseline: separator, light grid, repeater and both buttons hidden,
      /// picture shown. Each case then shows what its step needs. A state without a case keeps the
      /// baseline and whatever texts the previous state left. Because this is async void,
      /// RestartProcess can still be awaiting while other transitions run, and VerifyLock calls
      /// back into this method.
      /// </summary>
      private async void LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState e)
         {
         Logger.Info(DEBUG_TAG, $"New Firmware upgrade state: {e}");

         // Must come before CurrentFirmwareUpgradeState is overwritten; otherwise the previous
         // state would equal the new one.
         this.previousFirmwareUpgradeState = this.CurrentFirmwareUpgradeState;
         this.CurrentFirmwareUpgradeState  = e;

         this.headerLine.IsVisible = false;
         this.stateImage.IsVisible = true;
         this.lockLightButtonLayout.IsVisible = false;
         this.actionCompleteButton.IsVisible = false;
         this.deviceControlLayout.IsVisible = false;
         this.SetButtons(acceptButton: string.Empty,
                         cancelButton: string.Empty);

         switch (e)
            {
            case FirmwareUpgradeState.UpgradeAvailable:
               this.SetupFirmwareAvailableLayout();
               break;
            case FirmwareUpgradeState.UserConfirmedRebootBattey:
               this.SetupAcceptBatteryDisconnectIncaseOfTroubleLayout();
               break;
            case FirmwareUpgradeState.UserAdvisedTowardsRebootBattery:
               this.SetupConfirmFirmwareUpgradeLayout();
               break;

            // The wake-up instructions appear only for locks that need a manual wake-up. For other
            // locks this state shows only the baseline widgets.
            case FirmwareUpgradeState.LockNotAvailableInWirelessRange:
               {
               if (this.lockToUpgrade.ManualWakeUp)
                  {
                  this.stateImage.Source  = SharedControls.LoadImageSource(DalviDexSharedImages.PressLockButtonGreenImage);
                  this.headerLabel.Text   = SharedResource.TextFirmwareUpgradeWakeLockHeader;
                  this.SetTexts(text1: SharedResource.TextFirmwareUpgradeWakeLockDescription);
                  }
               }
               break;
            // These three states share the same preparing screen.
            case FirmwareUpgradeState.LockInWirelessRange:
            case FirmwareUpgradeState.UserAdvisedTowardsRebootLockLights:
            case FirmwareUpgradeState.AboutToStartUpgrade:
               {
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.LockAppCommunicationImage);
               this.headerLabel.Text  = SharedResource.TextFirmwareUpgradePrepareUpgradeHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradePrepareUpgradeDescription);
               }
               break;
            case FirmwareUpgradeState.WaitingForLockReboot:
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.PressLockButtonGreenImage);
               this.headerLabel.Text  = SharedResource.TextFirmwareUpgradePressButtonHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradePressButtonDescription);
               break;
            // The second line starts as "calculating" and is replaced by the progress handler. The
            // primary colour overrides SetTexts' orange default for this line.
            case FirmwareUpgradeState.UpgradingLock:
               {
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.LockAppCommunicationImage);

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeTransferingHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeTransferingDescription,
                             text2: SharedResource.TextFirmwareUpgradeTransferingCalculatingTimeLeft,
                             text2Color: SharedStyles.PrimaryTextColor);
               break;
               }
            case FirmwareUpgradeState.FinishingUpgrade:
               {
               // Reboot-lock instructions with only the accept button; tapping it leads to
               // TestingLockOperation.
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.BatteryChangeImage);

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeRebootLockHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeRebootLockDescription);
               this.SetButtons(acceptButton: SharedResource.TextFirmwareUpgradeRebootLockCompleteButton);
               break;
               }
            case FirmwareUpgradeState.UserAdvisedTowardsLockNotResponding:
               {
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.BatteryDisconnectionWhenInTroubleImage);

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeRebootLockWhenInTroubleHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeRebootLockWhenInTroubleDescription1,
                             text2: SharedResource.TextFirmwareUpgradeRebootLockWhenInTroubleDescription2);
               // Positional arguments: Done is the accept button and Cancel is the cancel button.
               this.SetButtons(SharedResource.ButtonDone,
                               SharedResource.ButtonCancel);
               break;
               }
            // For locks that need a manual wake-up, the wake instruction is shown for 3 seconds
            // first. Then the verify screen is shown, and VerifyLock moves on to
            // LockFirmwareUpdatedVerifyingConnection or VerifyLockLockNotFound.
            case FirmwareUpgradeState.RestartProcess:
               if (this.lockToUpgrade.ManualWakeUp)
                  {
                  this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.PressLockButtonGreenImage);
                  this.headerLabel.Text  = SharedResource.TextFirmwareUpgradeWakeLockHeader;
                  this.SetTexts(text1: SharedResource.TextFirmwareUpgradeWakeLockDescription2);
                  await Task.Delay(3000);
                  }
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.LockAppCommunicationImage);
               this.headerLabel.Text  = SharedResource.TextFirmwareUpgradeVerifyLockHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeVerifyLockDescription);
               await this.VerifyLock();
               break;
            // The lock was found again after the restart. Tapping "upgrade now" runs DoUpgrade
            // without the Start report.
            case FirmwareUpgradeState.LockFirmwareUpdatedVerifyingConnection:
               this.stateImage.IsVisible = false;
               this.headerLine.IsVisible = true;

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeRebootedLockHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeRebootedLockDescription1,
                             text2: SharedResource.TextFirmwareUpgradeRebootedLockDescription2);
               this.SetButtons(SharedResource.TextFirmwareUpgradeNowButton,
                               SharedResource.ButtonCancel);
               break;
            // These two states show the light-status buttons and no action buttons, so the next
            // step comes from the user's light choice.
            case FirmwareUpgradeState.VerifyLockLockNotFound:
            case FirmwareUpgradeState.TestLockOperationFailed:
               this.stateImage.IsVisible            = false;
               this.headerLine.IsVisible            = true;
               this.lockLightButtonLayout.IsVisible = true;

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeFailedHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeFailedDescription);
               break;
            // Retry and Cancel buttons. Where Retry leads depends on which of the two states is
            // current.
            case FirmwareUpgradeState.VerifyLockOperationSolidLight:
            case FirmwareUpgradeState.VerifyLockOperationSolidLightIfLockIsStillWaitingForReboot:

               this.stateImage.IsVisible = false;
               this.headerLine.IsVisible = true;

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeTestLockFailedHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeTestLockFailedDescription1,
                             text2: SharedResource.TextFirmwareUpgradeTestLockFailedDescription2);
               this.SetButtons(SharedResource.TextRetry,
                               SharedResource.ButtonCancel);
               break;
            // Shows the lock tile. The user's lock or unlock tap runs ControlLock, which chooses
            // the next state.
            case FirmwareUpgradeState.TestingLockOperation:
               this.stateImage.IsVisible = false;
               this.headerLine.IsVisible = true;

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeTransferCompleteHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeTransferCompleteDescription);
               this.deviceControlLayout.IsVisible = true;
               break;
            // Same tile as the test state. ControlLock's soft-failed branch decides between
            // closing as failed and the still-waiting-for-reboot check.
            case FirmwareUpgradeState.FinalStateSoftFailed:
               this.stateImage.IsVisible = false;
               this.headerLine.IsVisible = true;

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeGenericTestLockHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeGenericTestLockDescription);
               this.deviceControlLayout.IsVisible = true;
               break;
            case FirmwareUpgradeState.FinalStateSuccess:
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.FirmwareUpgradeCompleteImage);

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeCompletedHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeCompletedDescription);
               this.SetButtons(acceptButton: SharedResource.TextClose);
               break;
            case FirmwareUpgradeState.UserAdvisedTowardsUnknownLightButton:
               this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.BatteryDisconnectionWhenInTroubleImage);

               this.headerLabel.Text = SharedResource.TextFirmwareUpgradeLocksmithNeededHeader;
               this.SetTexts(text1: SharedResource.TextFirmwareUpgradeLocksmithNeededDescription,
                             text2: SharedResource.TextFirmwareUpgradeLocksmithNeededDescription2);
               // OK button shown in orange. Its tap ends the flow through
               // EndCriticalFirmwareUpgradeWithFailure.
               this.SetButtons(acceptButton: SharedResource.ButtonOk, acceptButtonColor: SharedStyles.RoadConeOrange);
               break;
            }
         }

      /// <summary>
      /// Battery-disconnection confirmation. Here the buttons are deliberately reversed: the accept
      /// button gets the Cancel label in orange and the cancel button gets Continue on DirtyWhite,
      /// and both click handlers match this for UserConfirmedRebootBattey. The second span is bold
      /// orange and starts with a space so it does not run into the first span.
      /// </summary>
      private void SetupAcceptBatteryDisconnectIncaseOfTroubleLayout()
         {
         this.headerLabel.Text = SharedResource.TextFirmwareUpgradeConfirmBatteryDisconnectionHeader;
         this.stateImage.Source  = SharedControls.LoadImageSource(DalviDexSharedImages.BatteryDisconnectionWhenInTroubleImage);
         this.text1Label.FormattedText = new FormattedString
            {
               Spans =
                  {
                     new Span
                        {
                           Text     = SharedResource.TextFirmwareUpgradeConfirmBatteryDisconnectionDescriptionPart1,
                           FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                        },
                     new Span
                        {
                           Text       = $" {SharedResource.TextFirmwareUpgradeConfirmBatteryDisconnectionDescriptionPart2}",
                           FontAttributes = FontAttributes.Bold,
                           FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label)),
                           TextColor = SharedStyles.RoadConeOrange
                        }
                  }
            };
         this.text2Label.Text = string.Empty;
         this.SetButtons(SharedResource.ButtonCancel,
                         SharedResource.TextContinue,
                         SharedStyles.RoadConeOrange,
                         SharedStyles.DirtyWhite);
         }

      /// <summary>
      /// Upgrade question. For Bluetooth Low Energy transport it uses the 15-minute picture and
      /// text; for any other transport the 5-minute ones. Only the BLE branch gives the plain spans
      /// an explicit medium font size; the other branch leaves them at the label's size. The
      /// buttons are Now and Later.
      /// </summary>
      private void SetupFirmwareAvailableLayout()
         {
         this.headerLabel.Text = SharedResource.TextFirmwareUpgradeNeededHeader;
         if (LockHelpers.ExtractUpgradeLockTransport(this.lockToUpgrade, AbstractDalviDexSharedUI.Core.NativeImplementations) == LockTransportType.BluetoothLowEnergy)
            {
            this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.FirmwareUpgradeQuestion15min);

            this.text1Label.FormattedText = new FormattedString
               {
                  Spans =
                     {
                        new Span
                           {
                              Text     = SharedResource.TextFirmwareUpgradeNeededDescriptionPart1,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           },
                        new Span
                           {
                              Text       = $" {string.Format(SharedResource.TextAboutMinutes, "15")} ",
                              FontAttributes = FontAttributes.Bold,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           },
                        new Span
                           {
                              Text     = SharedResource.TextFirmwareUpgradeNeededDescriptionPart2,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           }
                     }
               };
            this.text2Label.Text = string.Empty;
            }
         else
            {
            this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.FirmwareUpgradeQuestion5min);
            this.text1Label.FormattedText = new FormattedString
               {
                  Spans =
                     {
                        new Span { Text = SharedResource.TextFirmwareUpgradeNeededDescriptionPart1 },
                        new Span
                           {
                              Text           = $" {string.Format(SharedResource.TextAboutMinutes, "5")} ",
                              FontAttributes = FontAttributes.Bold,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           },
                        new Span { Text = SharedResource.TextFirmwareUpgradeNeededDescriptionPart2 }
                     }
               };
            this.text2Label.Text = string.Empty;
            }
         this.SetButtons(SharedResource.TextNow, SharedResource.TextLater);
         }

      /// <summary>
      /// Upgrade confirmation, using the same transport split between 15 and 5 minutes. The second
      /// line is chosen by IsIntegratedMode and written straight to the label, not through
      /// SetTexts, which is why its colour is set explicitly first.
      /// </summary>
      private void SetupConfirmFirmwareUpgradeLayout()
         {
         this.headerLabel.Text = SharedResource.TextFirmwareUpgradeConfirmUpgradeHeader;
         if (LockHelpers.ExtractUpgradeLockTransport(this.lockToUpgrade, AbstractDalviDexSharedUI.Core.NativeImplementations) == LockTransportType.BluetoothLowEnergy)
            {
            this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.FirmwareUpgradeConfirmation15min);
            this.text1Label.FormattedText = new FormattedString
               {
                  Spans =
                     {
                        new Span
                           {
                              Text     = SharedResource.TextFirmwareUpgradeConfirmUpgradeDescriptionPart1,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           },
                        new Span
                           {
                              Text           = $" {string.Format(SharedResource.TextAboutMinutes, "15")} ",
                              FontAttributes = FontAttributes.Bold,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           }
                     }
               };
            }
         else
            {
            this.stateImage.Source = SharedControls.LoadImageSource(DalviDexSharedImages.FirmwareUpgradeConfirmation5min);
            this.text1Label.FormattedText = new FormattedString
               {
                  Spans =
                     {
                        new Span
                           {
                              Text     = SharedResource.TextFirmwareUpgradeConfirmUpgradeDescriptionPart1,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           },
                        new Span
                           {
                              Text           = $" {string.Format(SharedResource.TextAboutMinutes, "5")} ",
                              FontAttributes = FontAttributes.Bold,
                              FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
                           }
                     }
               };
            }

         this.text2Label.TextColor = SharedStyles.PrimaryTextColor;
         if (AbstractDalviDexSharedUI.Core.IsIntegratedMode)
            {
            this.text2Label.Text = SharedResource.TextFirmwareUpgradeConfirmUpgradeDescriptionPIPart2;
            }
         else
            {
            this.text2Label.Text = SharedResource.TextFirmwareUpgradeConfirmUpgradeDescriptionPart2;
            }

         this.SetButtons(SharedResource.TextFirmwareUpgradeNowButton,
                         SharedResource.ButtonCancel);
         }

      /// <summary>
      /// Null or whitespace hides a label and clears its text. Shown text on the second line gets
      /// text2Color, or orange when none is given.
      /// </summary>
      private void SetTexts(string text1 = null,
                            string text2 = null,
                            Color? text2Color = null)
         {
         if (string.IsNullOrWhiteSpace(text1))
            {
            this.text1Label.Text     = string.Empty;
            this.text1Label.IsVisible = false;
            }
         else
            {
            this.text1Label.Text     = text1;
            this.text1Label.IsVisible = true;
            }

         if (string.IsNullOrWhiteSpace(text2))
            {
            this.text2Label.Text     = string.Empty;
            this.text2Label.IsVisible = false;
            }
         else
            {
            this.text2Label.TextColor = text2Color ?? SharedStyles.RoadConeOrange;
            this.text2Label.Text     = text2;
            this.text2Label.IsVisible = true;
            }
         }

      /// <summary>
      /// Re-enables both buttons, undoing the disabling done in the click handlers. Null or
      /// whitespace hides a button. Colours default to BlueMonday for accept and DirtyWhite for
      /// cancel. A DirtyWhite button gets a 2-unit border in the primary text colour; any other
      /// colour gets a transparent border of 0. For example, the battery screen's arguments give an
      /// orange accept button with no border and a white cancel button with a border.
      /// </summary>
      private void SetButtons(string acceptButton      = null,
                              string cancelButton      = null,
                              Color? acceptButtonColor = null,
                              Color? cancelButtonColor = null)
         {
         this.actionCompleteButton.IsEnabled = true;
         this.actionCancelButton.IsEnabled = true;

         if (string.IsNullOrWhiteSpace(acceptButton))
            {
            this.actionCompleteButton.IsVisible = false;
            }
         else
            {
            this.actionCompleteButton.BackgroundColor = acceptButtonColor ?? SharedStyles.BlueMonday;
            this.actionCompleteButton.BorderColor     = this.actionCompleteButton.BackgroundColor == SharedStyles.DirtyWhite ? SharedStyles.PrimaryTextColor : Color.Transparent;
            this.actionCompleteButton.BorderWidth     = this.actionCompleteButton.BackgroundColor == SharedStyles.DirtyWhite ? 2 : 0;
            this.actionCompleteButton.Text            = acceptButton;
            this.actionCompleteButton.IsVisible       = true;
            }

         if (string.IsNullOrWhiteSpace(cancelButton))
            {
            this.actionCancelButton.IsVisible = false;
            }
         else
            {
            this.actionCancelButton.BackgroundColor = cancelButtonColor ?? SharedStyles.DirtyWhite;
            this.actionCancelButton.BorderColor = this.actionCancelButton.BackgroundColor == SharedStyles.DirtyWhite ? SharedStyles.PrimaryTextColor : Color.Transparent;
            this.actionCancelButton.BorderWidth = this.actionCancelButton.BackgroundColor == SharedStyles.DirtyWhite ? 2 : 0;
            this.actionCancelButton.Text        = cancelButton;
            this.actionCancelButton.IsVisible   = true;
            }
         }

      /// <summary>
      /// Rediscovers the lock after a restart. Discovery runs for up to 30 seconds and is cancelled
      /// early by the discovered-object handler once the target appears. The result is then scanned
      /// for the target id. A match leads to LockFirmwareUpdatedVerifyingConnection; no match, or
      /// any exception, leads to VerifyLockLockNotFound, and only unexpected exceptions also show
      /// an alert.
      /// </summary>
      private async Task VerifyLock()
         {
         try
            {
            this.discoverLockRequest = new DiscoverLocksRequest()
               {
                  Token = await SharedAppUI.AppToken(),
                  OverrideDiscoveryDuration = TimeSpan.FromSeconds(30)
               };
            this.discoverLockRequest.DiscoveredObject += this.DiscoverLock_DiscoveredObject;

            var response = await AbstractDalviDexSharedUI.Core.ProcessRequest<DiscoverLocksRequest, DiscoverLocksResponse>(request: this.discoverLockRequest);
            foreach (var l in response.DiscoveredObjects)
               {
               // Locks are matched only by ObjectId against the id given to the constructor.
               if (l.ObjectId == this.lockIdToUpgrade)
                  {
                  this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.LockFirmwareUpdatedVerifyingConnection);
                  return;
                  }
               }

            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.VerifyLockLockNotFound);
            }
         catch (SharedCoreException ae)
            {
            Logger.Error(DEBUG_TAG, $"{nameof(SharedCoreException)} during verify lock request: {ae}", ae);
            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.VerifyLockLockNotFound);
            }
         catch (DigitalKeyException ae)
            {
            Logger.Error(DEBUG_TAG, $"AssistedLivingException during verify lock request: {ae}", ae);
            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.VerifyLockLockNotFound);
            }
         catch (Exception ex)
            {
            Logger.Error(DEBUG_TAG, $"{nameof(Exception)} during verify lock request: {ex}", ex);
            await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex, SharedResource.TextError);
            this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.VerifyLockLockNotFound);
            }
         }

      /// <summary>
      /// Cancels discovery as soon as the target lock appears, so the user does not wait out the
      /// full 30 seconds. The null-conditional operators tolerate a missing object or request.
      /// </summary>
      private void DiscoverLock_DiscoveredObject(object                                          sender,
                                                 DiscoveredObjectEventArgs<Lock> e)
         {
         if (e.Object?.ObjectId == this.lockIdToUpgrade)
            {
            this.discoverLockRequest?.Cancel();
            }
         }

      /// <summary>
      /// Must complete before the user can interact. It pauses the screen lock, which is resumed in
      /// CleanUpPage. It then loads the lock and throws UnknownLockObjectId if none is returned,
      /// loads the critical firmware and throws if none exists, and builds the device tile. It
      /// enters UpgradeAvailable last, so if it throws, no state has been shown.
      /// </summary>
      public override async Task InitializePage()
         {
         AbstractDalviDexSharedUI.Core.RequestScreenLockPause(this);

         var lockReq = new GetLockByObjectIdRequest()
            {
               LockId = this.lockIdToUpgrade,
               Token  = await SharedAppUI.AppToken()
            };
         var locksRes = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetLockByObjectIdRequest, GetLocksResponse>(lockReq);
         this.lockToUpgrade = locksRes.Locks.FirstOrDefault();
         if (this.lockToUpgrade == null)
            {
            throw new DigitalKeyException(DalviDex.AssistedLiving.DigitalKey.Exceptions.DigitalKeyErrorCode.UnknownLockObjectId);
            }

         var firmwareReq = new GetCriticalFirmwareRequest
            {
                Token = await SharedAppUI.AppToken(),
                LockId = this.lockToUpgrade.ObjectId
            };
         GetFirmwareResponse firmwareResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<GetCriticalFirmwareRequest, GetFirmwareResponse>(request: firmwareReq);
         this.selectedFirmwareFile = firmwareResponse.FirmwareFile ??
                                     throw new ArgumentNullException(nameof(this.selectedFirmwareFile));

         // The tile is built for the lock and the first selected client id, or null if the list is
         // empty.
         DeviceControlItem selectedItem = DeviceControlItem.CreateDeviceControlItem(this.lockToUpgrade, this.selectedClientIds.FirstOrDefault(), true, "", "");
         // Turns off the arrival and departure buttons on the tile, leaving the lock and unlock
         // actions that the repeater's events forward to ControlLock.
         selectedItem.OverrideArrivalButtonVisibility = false;
         selectedItem.OverrideDepartureButtonVisibility = false;
         
         this.deviceControlLayout.ItemsSource         = new List<DeviceControlItem>
            {
               selectedItem
            };

         this.LockUpgradeFirmwareRequest_FirmwareUpgradeStateChanged(FirmwareUpgradeState.UpgradeAvailable);
         }

      /// <summary>
      /// Releases the screen-lock pause requested in InitializePage.
      /// </summary>
      public override void CleanUpPage()
         {
         AbstractDalviDexSharedUI.Core.RequestScreenLockResume(this);
         }
   }
