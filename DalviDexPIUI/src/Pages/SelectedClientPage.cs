/*
 * Shows one client's devices (locks, key safes, medicine cabinets, locations and a Bluetooth tag)
 * and lets the user lock, unlock, register arrival or departure, or search for the client's tag.
 * The constructor builds every section and keeps its controls in fields. InitializePage must then
 * be awaited to load the client's devices, fill the four repeaters, hide empty sections and
 * subscribe to battery updates; CleanUpPage undoes that subscription. Tap handlers share the
 * lockControlInProgress guard and the PIUI.AllowUICleanUp switch. Each outcome is reported through
 * LockControlCompleted on success or OnPageFailed on failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Extensions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Workspace;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using TellaRen.Exceptions;
using DalviDexSharedUI;
using DalviDexSharedUI.Appearance;
using DalviDexSharedUI.CustomControls;
using DalviDexSharedUI.CustomControls.Repeaters.DeviceControlRepeater;
using DalviDexSharedUI.Helpers;
using DalviDexSharedUI.Pages;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Controls;
using SharedUI.Controls.InformationSegments;
using SharedUI.Pages;

namespace DalviDexPIUI.Pages
{
    public class SelectedClientPage : AbstractDalviDexPIBasePage
    {
		private const string DEBUG_TAG = nameof(SelectedClientPage);
		/// <summary>
		/// Carries the controlled lock's DeviceAddress after a client lock, key safe or medicine
		/// cabinet operation, the client's tag address after a tag match, and string.Empty after a
		/// location lock or unlock, so an empty argument marks a location result.
		/// </summary>
		public event EventHandler<string> LockControlCompleted;
		/// <summary>
		/// Never null; the constructor enforces it. Its ObjectId goes into every lock request, and
		/// its names appear in progress texts and the placeholder.
		/// </summary>
		private readonly Client client;
		/// <summary>
		/// Read only by InitializePage, where it decides which sections receive items and which
		/// buttons each item hides.
		/// </summary>
		private readonly DeviceControlRestrictions deviceControlRestrictions;
		/// <summary>
		/// Guard shared by the lock, unlock, arrival and departure handlers. Each one proceeds only
		/// while the flag is false and sets it before its first await, so a second tap that arrives
		/// while progress is shown is dropped.
		/// </summary>
		private bool lockControlInProgress;

		/// <summary>
		/// noClientDevicesLayout and clientDevicesScrollView are siblings in the main layout, and
		/// InitializePage makes exactly one of them visible.
		/// </summary>
		private View noClientDevicesLayout;
		private View manageLocksLayout;
		private View avaibleClientDevicesLayout;
		private View clientDevicesScrollView;

		/// <summary>
		/// Section headers kept so InitializePage can hide the header of any section that gets no
		/// items.
		/// </summary>
		private Label clientLocksHeaderLabel;
		private View clientKeySafesHeaderLayout;
		private View clientMedicineCabinetsHeaderLayout;
		private View clientLocationHeaderLayout;

		/// <summary>
		/// Locks and key safes share the client lock handlers, including arrival and departure.
		/// Medicine cabinets handle only lock and unlock. Locations go through
		/// Common.DoLocationLockOperation instead of DoClientLockOperation.
		/// </summary>
		private DeviceControlRepeater clientLocksRepeater;
		private DeviceControlRepeater clientKeysafesRepeater;
		private DeviceControlRepeater clientMedicineCabinetsRepeater;
		private DeviceControlRepeater clientLocationsRepeater;

		/// <summary>
		/// Both tag buttons use the same click handler, so pressing arrival or departure runs the
		/// identical scan and match.
		/// </summary>
		private Label clientBluetoothTagHeaderLabel;
		private StackLayout clientBluetoothButtonRegistrationButtons;
		private Button bluetoothTagArrivalButton;
		private Button bluetoothTagDepartureButton;

		private StackLayout lockAccessScheduleDeniedLayout;

		/// <summary>
		/// The current tag scan. It is replaced on every click, and CancelBluetoothTagScan and the
		/// discovered-object handler reach the scan through this field.
		/// </summary>
		private DiscoverBluetoothTagsRequest discoverBluetoothTagsRequest;

		/// <summary>
		/// The default restriction, ShowEverything, shows lock, key safe, medicine cabinet and
		/// location sections but not the Bluetooth tag section.
		/// </summary>
		public SelectedClientPage(Client selectedClient, DeviceControlRestrictions deviceControlType = DeviceControlRestrictions.ShowEverything)
			: base(true, false)
		{
			// A null client throws AssistedLivingException with InvalidCommand before any layout
			// is built.
			client = selectedClient ?? throw new AssistedLivingException(AssistedLivingErrorCode.InvalidCommand);
			deviceControlRestrictions = deviceControlType;
			IconImageSource = SharedControls.LoadIconAsSource("\uE91E", SharedStyles.RenritoBlue);
			// We set an ID on the page for ui tests
			AutomationId = string.Format(AutomationIds.PI.DigitalKeyManagement.SelectedClientPage.PageId, selectedClient.Fullname);
			// The children are added in order: name row, device scroll view, no-devices
			// placeholder. The last two both start visible until InitializePage picks one.
			StackLayout mainLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = SharedStyles.BackgroundGrayColor,
				Padding = SharedStyles.GetThicknessNone(),
				Spacing = 0
			};
			// ClientInfo
			mainLayout.Children.Add(GetSimpleClientInfoLayout());
			// Fills the layout and repeater fields that InitializePage later dereferences, so it
			// has to run in the constructor before InitializePage is called.
			mainLayout.Children.Add(GetClientDevicesPage());
			// Assigns noClientDevicesLayout through its return statement.
			mainLayout.Children.Add(GetNoClientDevicesAvaibleLayout());

			Content = mainLayout;
		}

		/// <summary>
		/// Builds a horizontal row with an icon and the client's full name.
		/// </summary>
		private View GetSimpleClientInfoLayout()
		{
			StackLayout stackLayout = SharedControls.GetStackLayout();
			stackLayout.BackgroundColor = SharedStyles.BackgroundGrayColor;
			stackLayout.Padding = SharedStyles.GetThickness16();
			stackLayout.Spacing = 8;
			stackLayout.Orientation = StackOrientation.Horizontal;
			stackLayout.VerticalOptions = LayoutOptions.Start;
			stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			stackLayout.Children.Add(SharedControls.LoadIconAsImage("\uE908", null, 24));
			stackLayout.Children.Add(SharedControls.GetLabel(client.Fullname, NamedSize.Medium));

			return stackLayout;
		}

		/// <summary>
		/// Wraps the device sections and the manage-locks link in a ScrollView so a long list can
		/// scroll. The ScrollView itself is what InitializePage shows or hides.
		/// </summary>
		private View GetClientDevicesPage()
		{
			avaibleClientDevicesLayout = GetAvaibleClientDevicesLayout();
			manageLocksLayout = GetManageLocksLayout();

			StackLayout stackLayout = SharedControls.GetMainLayout();
			stackLayout.Children.Add(avaibleClientDevicesLayout);
			stackLayout.Children.Add(manageLocksLayout);

			clientDevicesScrollView = new ScrollView
			{
				Content = stackLayout
			};

			return clientDevicesScrollView;
		}

		/// <summary>
		/// Adds the sections in a fixed order: schedule notice, client locks, Bluetooth tag, key
		/// safes, medicine cabinets, locations. Each header and repeater is stored in a field for
		/// InitializePage.
		/// </summary>
		private View GetAvaibleClientDevicesLayout()
		{
			StackLayout stackLayout = SharedControls.GetStackLayout();
			stackLayout.VerticalOptions = LayoutOptions.Start;

			// Built from the active lock access schedules of the workspace that is current when
			// the page is constructed.
			lockAccessScheduleDeniedLayout = new LockAccessDeniedByScheduleLayout(AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.ActiveLockAccessSchedules);
			stackLayout.Children.Add(lockAccessScheduleDeniedLayout);

			clientLocksHeaderLabel = SharedControls.GetHeaderLabel(SharedResource.TextClientLock.ToUpper());
			clientLocksHeaderLabel.BackgroundColor = SharedStyles.BackgroundGrayColor;
			stackLayout.Children.Add(clientLocksHeaderLabel);

			clientLocksRepeater = new DeviceControlRepeater(8);
			clientLocksRepeater.UnlockEvent += ClientLocksRepeater_UnlockEvent;
			clientLocksRepeater.LockEvent += ClientLocksRepeater_LockEvent;
			clientLocksRepeater.ArrivalEvent += ClientLocksRepeater_ArrivalEvent;
			clientLocksRepeater.DepartureEvent += ClientLocksRepeater_DepartureEvent;
			stackLayout.Children.Add(clientLocksRepeater);

			clientBluetoothTagHeaderLabel = SharedControls.GetHeaderLabel(SharedResource.TextClientBluetoothTag.ToUpper());
			clientBluetoothTagHeaderLabel.BackgroundColor = SharedStyles.BackgroundGrayColor;
			stackLayout.Children.Add(clientBluetoothTagHeaderLabel);

			clientBluetoothButtonRegistrationButtons = SharedControls.GetStackLayout();
			clientBluetoothButtonRegistrationButtons.Orientation = StackOrientation.Horizontal;
			clientBluetoothButtonRegistrationButtons.VerticalOptions = LayoutOptions.StartAndExpand;
			clientBluetoothButtonRegistrationButtons.HorizontalOptions = LayoutOptions.FillAndExpand;
			bluetoothTagArrivalButton = new Button
			{
				Text = SharedResource.TextClientArriveOp,
				TextColor = SharedStyles.BlueMonday
				,HorizontalOptions = LayoutOptions.FillAndExpand
				,BackgroundColor = Color.Transparent
			};
			bluetoothTagArrivalButton.AutomationId = AutomationIds.PI.DigitalKeyManagement.SelectedClientPage.BluetoothTagArrivalButton;
			bluetoothTagArrivalButton.Clicked += ClientBluetoothTagButton_Clicked;
			bluetoothTagDepartureButton = new Button
			{
				Text = SharedResource.TextClientLeaveOp,
				TextColor = SharedStyles.BlueMonday
				,HorizontalOptions = LayoutOptions.FillAndExpand
				,BackgroundColor = Color.Transparent
			};
			bluetoothTagDepartureButton.Clicked += ClientBluetoothTagButton_Clicked;
			bluetoothTagDepartureButton.AutomationId = AutomationIds.PI.DigitalKeyManagement.SelectedClientPage.BluetoothTagDepartureButton;
			clientBluetoothButtonRegistrationButtons.Children.Add(bluetoothTagArrivalButton);
			clientBluetoothButtonRegistrationButtons.Children.Add(bluetoothTagDepartureButton);
			stackLayout.Children.Add(clientBluetoothButtonRegistrationButtons);

			clientKeySafesHeaderLayout = SharedControls.GetHeaderLabel(SharedResource.TextKeySafe.ToUpper());
			clientKeySafesHeaderLayout.BackgroundColor = SharedStyles.BackgroundGrayColor;
			stackLayout.Children.Add(clientKeySafesHeaderLayout);

			// Wired to the client lock handlers, so a key safe tap runs DoClientLockOperation with
			// the client's ObjectId, exactly like a client lock.
			clientKeysafesRepeater = new DeviceControlRepeater(8);
			clientKeysafesRepeater.UnlockEvent += ClientLocksRepeater_UnlockEvent;
			clientKeysafesRepeater.LockEvent += ClientLocksRepeater_LockEvent;
			clientKeysafesRepeater.DepartureEvent += ClientLocksRepeater_DepartureEvent;
			clientKeysafesRepeater.ArrivalEvent += ClientLocksRepeater_ArrivalEvent;
			stackLayout.Children.Add(clientKeysafesRepeater);

			clientMedicineCabinetsHeaderLayout = SharedControls.GetHeaderLabel(SharedResource.TextMedicineCabinets.ToUpper());
			clientMedicineCabinetsHeaderLayout.BackgroundColor = SharedStyles.BackgroundGrayColor;
			stackLayout.Children.Add(clientMedicineCabinetsHeaderLayout);

			// Only lock and unlock are subscribed, so arrival or departure events from this
			// repeater have no handler here.
			clientMedicineCabinetsRepeater = new DeviceControlRepeater(8);
			clientMedicineCabinetsRepeater.UnlockEvent += ClientMedicineCabinetsRepeater_UnlockEvent;
			clientMedicineCabinetsRepeater.LockEvent += ClientMedicineCabinetsRepeater_LockEvent;
			stackLayout.Children.Add(clientMedicineCabinetsRepeater);

			clientLocationHeaderLayout = SharedControls.GetHeaderLabel(SharedResource.TextClientPlaceLock.ToUpper());
			clientLocationHeaderLayout.BackgroundColor = SharedStyles.BackgroundGrayColor;
			stackLayout.Children.Add(clientLocationHeaderLayout);

			// Location taps use their own handlers, which report through LockControlCompleted with
			// an empty string.
			clientLocationsRepeater = new DeviceControlRepeater(8);
			clientLocationsRepeater.UnlockEvent += ClientLocationsRepeater_UnlockEvent;
			clientLocationsRepeater.LockEvent += ClientLocationsRepeater_LockEvent;
			stackLayout.Children.Add(clientLocationsRepeater);

			return stackLayout;
		}

		/// <summary>
		/// The placeholder text starts with the client's first name, followed by the shared
		/// no-devices text.
		/// </summary>
		private View GetNoClientDevicesAvaibleLayout()
		{
			StackLayout stackLayout = new StackLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				BackgroundColor = Color.Transparent
			};
			CachedImage noDevicesImage = SharedControls.LoadImage(DalviDexSharedImages.NoDevicesImage);
			noDevicesImage.VerticalOptions = LayoutOptions.Center;
			noDevicesImage.Margin = new Thickness(56.0, 0, 56.0, 0);
			Label noDevicesLabel = SharedControls.GetLabelCenter($"{client.Firstname} {SharedResource.TextClientDoesNotHaveAnyDevices}", NamedSize.Medium, 0, SharedStyles.BlueMonday, null, FontAttributes.Bold);
			noDevicesLabel.AutomationId = AutomationIds.PI.DigitalKeyManagement.SelectedClientPage.ClientNoDevices;
			noDevicesLabel.VerticalOptions = LayoutOptions.Center;
			stackLayout.Children.Add(noDevicesImage);
			stackLayout.Children.Add(noDevicesLabel);
			return noClientDevicesLayout = stackLayout;
		}

		/// <summary>
		/// The local manageLocksLayout shadows the field. The field is set by GetClientDevicesPage
		/// from this return value.
		/// </summary>
		private View GetManageLocksLayout()
		{
			var manageLocksLayout = SharedControls.GetStackLayout();
			manageLocksLayout.Orientation = StackOrientation.Vertical;
			manageLocksLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

			manageLocksLayout.Children.Add(SharedControls.GetSpacer(SharedStyles.BackgroundGrayColor));

			// The command starts MangageLocks without awaiting it; ForgetOrThrow receives
			// "GetManageLocksLayout" as its tag.
			var manageLockSegmentWithIcon = new InformationSegmentWithIcons(SharedResource.TextManageLocks, SharedControls.LoadIconAsSource("\uE955"))
			{
				Command = new Command(() => MangageLocks().ForgetOrThrow("GetManageLocksLayout")),
				AutomationId = AutomationIds.PI.DigitalKeyManagement.SelectedClientPage.ManageLocksButton
			};

			manageLocksLayout.Children.Add(manageLockSegmentWithIcon);
			return manageLocksLayout;

		}

		/// <summary>
		/// Being async void, it is not awaited by the repeater, so the guard flag is what stops
		/// overlapping operations. Progress is shown before DoClientLockOperation, which hides it
		/// itself.
		/// </summary>
		private async void ClientLocksRepeater_DepartureEvent(object sender, ItemTappedEventArgs e)
		{
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextClientLeaveInProgress} {client.Fullname}");
				DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;
				await DoClientLockOperation(deviceControlItem.Item, LockControlRequestType.Departure);
			}
		}

		/// <summary>
		/// Same flow as departure, with the arrival progress text and
		/// LockControlRequestType.Arrival.
		/// </summary>
		private async void ClientLocksRepeater_ArrivalEvent(object sender, ItemTappedEventArgs e)
		{
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextClientArriveInProgress} {client.Fullname}");
				DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;
				await DoClientLockOperation(deviceControlItem.Item, LockControlRequestType.Arrival);
			}
		}
		/// <summary>
		/// Unlike the client lock handlers, this one handles errors itself and reports the result
		/// directly. The cast of e.Item happens before the guard check.
		/// </summary>
		private async void ClientLocationsRepeater_LockEvent(object sender, ItemTappedEventArgs e)
		{
			bool operationSuccess = false;
			DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;

			Exception exception = null;
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextLocationLockingInProgress} {deviceControlItem.Description}");
				// Cleared while the request runs and set back in finally, so it is restored
				// whether the call succeeds, returns false or throws.
				PIUI.AllowUICleanUp = false;
				try
				{
					// The request names the item's lock, a list holding only the client's
					// ObjectId, and the item's CurrentDeviceOwner.
					operationSuccess = await Common.DoLocationLockOperation(deviceControlItem.Item, new List<string> { client.ObjectId }, deviceControlItem.CurrentDeviceOwner, LockControlRequestType.Lock, this, true, false, false);
				}
				catch (Exception exc)
				{
					// The alert is shown before finally hides the progress. The caught exception
					// is kept so OnPageFailed can pass it on.
					await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exc);
					exception = exc;
				}
				finally
				{
					// Receives false both when the call throws and when it returns false.
					await SharedAppUI.Current.NavigationService.HideProgress(operationSuccess);
					PIUI.AllowUICleanUp = true;
					if (operationSuccess)
					{
						LockControlCompleted?.Invoke(this, string.Empty);
					}
					else
					{
						// A false result without an exception still fails the page, with a generic
						// exception whose message names the lock direction.
						if (exception != null)
						{
							OnPageFailed(this, exception);
						}
						else
						{
							OnPageFailed(this, new Exception("Unhandled exception when locking location lock."));
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors ClientLocationsRepeater_LockEvent with the unlocking text and
		/// LockControlRequestType.Unlock.
		/// </summary>
		private async void ClientLocationsRepeater_UnlockEvent(object sender, ItemTappedEventArgs e)
		{
			bool operationSuccess = false;
			DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;

			Exception exception = null;
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextLocationUnlockingInProgress} {deviceControlItem.Description}");
				PIUI.AllowUICleanUp = false;

				try
				{
					operationSuccess = await Common.DoLocationLockOperation(deviceControlItem.Item, new List<string> { client.ObjectId }, deviceControlItem.CurrentDeviceOwner, LockControlRequestType.Unlock, this, true, false, false);
				}
				catch (Exception exc)
				{
					await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exc);
					exception = exc;
				}
				finally
				{
					await SharedAppUI.Current.NavigationService.HideProgress(operationSuccess);
					PIUI.AllowUICleanUp = true;
					if (operationSuccess)
					{
						LockControlCompleted?.Invoke(this, string.Empty);
					}
					else
					{
						if (exception != null)
						{
							OnPageFailed(this, exception);
						}
						else
						{
							OnPageFailed(this, new Exception("Unhandled exception when unlocking location lock."));
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the locking text with the client's name, then delegates to DoClientLockOperation,
		/// which also handles errors and reporting.
		/// </summary>
		private async void ClientLocksRepeater_LockEvent(object sender, ItemTappedEventArgs e)
		{
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextClientLockingInProgress} {client.Fullname}");
				DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;
				await DoClientLockOperation(deviceControlItem.Item, LockControlRequestType.Lock);
			}
		}

		/// <summary>
		/// Same as the lock handler, with the unlocking text and LockControlRequestType.Unlock.
		/// </summary>
		private async void ClientLocksRepeater_UnlockEvent(object sender, ItemTappedEventArgs e)
		{
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextClientUnlockingInProgress} {client.Fullname}");
				DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;
				await DoClientLockOperation(deviceControlItem.Item, LockControlRequestType.Unlock);
			}
		}

		/// <summary>
		/// Medicine cabinet locks reuse the client locking text and the same DoClientLockOperation
		/// path as client locks.
		/// </summary>
		private async void ClientMedicineCabinetsRepeater_LockEvent(object sender, ItemTappedEventArgs e)
		{
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextClientLockingInProgress} {client.Fullname}");
				DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;
				await DoClientLockOperation(deviceControlItem.Item, LockControlRequestType.Lock);
			}
		}

		/// <summary>
		/// Medicine cabinet unlock, identical in flow to ClientLocksRepeater_UnlockEvent.
		/// </summary>
		private async void ClientMedicineCabinetsRepeater_UnlockEvent(object sender, ItemTappedEventArgs e)
		{
			if (!lockControlInProgress)
			{
				lockControlInProgress = true;
				await SharedAppUI.Current.NavigationService.ShowProgress($"{SharedResource.TextClientUnlockingInProgress} {client.Fullname}");
				DeviceControlItem deviceControlItem = (DeviceControlItem)e.Item;
				await DoClientLockOperation(deviceControlItem.Item, LockControlRequestType.Unlock);
			}
		}

		/// <summary>
		/// Scans for nearby tags and checks whether the client's tag is among them. The first
		/// discovered tag whose address matches, ignoring case, hides the progress as a success,
		/// raises LockControlCompleted with the client's tag address and returns. With no match,
		/// the progress is hidden as a failure and a not-found alert is shown. This handler does
		/// not check lockControlInProgress.
		/// </summary>
		private async void ClientBluetoothTagButton_Clicked(object sender, EventArgs data)
		{
			discoverBluetoothTagsRequest = new DiscoverBluetoothTagsRequest
			{
				Token = await SharedAppUI.AppToken()
			};

			// Lets the scan stop early as soon as the client's tag is reported; see
			// DiscoverBluetoothTagsRequest_DiscoveredObject.
			discoverBluetoothTagsRequest.DiscoveredObject += DiscoverBluetoothTagsRequest_DiscoveredObject;
			Exception exception = null;
			try
			{
				// Subscribed inside try so the finally removes it on every path, including the
				// early return after a match.
				SharedAppUI.Current.NavigationService.ProgressCanceled += CancelBluetoothTagScan;
				await SharedAppUI.Current.NavigationService.ShowProgress(SharedResource.TextSearchingForBluetoothTag, true);
				DiscoverBluetoothTagsResponse discoverBluetoothTagsResponse = await AbstractDalviDexSharedUI.Core.ProcessRequest<DiscoverBluetoothTagsRequest, DiscoverBluetoothTagsResponse>(discoverBluetoothTagsRequest);
				// Once the request has finished, the discovered-object handler is removed so no
				// further events reach it.
				if (discoverBluetoothTagsRequest != null)
				{
					discoverBluetoothTagsRequest.DiscoveredObject -= DiscoverBluetoothTagsRequest_DiscoveredObject;
				}
				// The tag is looked up after the scan. If the client has none, the
				// ArgumentNullException lands in the general catch and becomes an error alert.
				BluetoothTag clientBluetoothTag = await client.ClientBluetoothTag(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
				if (clientBluetoothTag == null)
				{
					throw new ArgumentNullException(nameof(clientBluetoothTag));
				}

				foreach (BluetoothTag bluetoothTag in discoverBluetoothTagsResponse.DiscoveredObjects)
				{
					// Compares DeviceAddress values directly, while the discovered-object handler
					// strips colons from e.Address before comparing.
					if (bluetoothTag.DeviceAddress.Equals(clientBluetoothTag.DeviceAddress, StringComparison.OrdinalIgnoreCase))
					{
						await SharedAppUI.Current.NavigationService.HideProgress(true);
						LockControlCompleted?.Invoke(this, clientBluetoothTag.DeviceAddress);
						return;
					}
				}

				await SharedAppUI.Current.NavigationService.HideProgress(false);
				await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, SharedResource.TextUnableToFindBluetoothTag);
			}
			catch (TellaRenException renritoException)
			{
				exception = renritoException;
				Logger.Error(DEBUG_TAG, $@"RenritoException during Find {nameof(BluetoothTag)}: {renritoException}", renritoException, "ClientBluetoothTagButton_Clicked");
			}
			catch (Exception exc)
			{
				exception = exc;
				Logger.Error(DEBUG_TAG, $@"Exception during Find {nameof(BluetoothTag)}: {exc}", exc, "ClientBluetoothTagButton_Clicked");
			}
			finally
			{
				// Progress is hidden here only when an exception occurred; the match and no-match
				// paths already hid it inside try.
				SharedAppUI.Current.NavigationService.ProgressCanceled -= CancelBluetoothTagScan;
				if (exception != null)
				{
					await SharedAppUI.Current.NavigationService.HideProgress(false);
					await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exception);
				}
			}
		}

		/// <summary>
		/// Used as the progress cancel callback. It returns the current scan's CancelAsync task, or
		/// a completed task when no scan exists, so the caller can always await the result.
		/// </summary>
		private Task CancelBluetoothTagScan()
		{
			if (discoverBluetoothTagsRequest != null)
			{
				return discoverBluetoothTagsRequest.CancelAsync();
			}
			else
			{
				return Task.CompletedTask;
			}
		}

		/// <summary>
		/// Runs once per discovered object. It looks up the client's tag and compares it with the
		/// event address after removing colons, ignoring case. For example, "12:AB:34:CD:56:EF"
		/// becomes "12AB34CD56EF" and matches a stored "12ab34cd56ef". On a match, Cancel ends the
		/// scan early and the awaiting click handler goes on to check the response.
		/// </summary>
		private async void DiscoverBluetoothTagsRequest_DiscoveredObject(object sender, DiscoveredObjectEventArgs<BluetoothTag> e)
		{
			BluetoothTag clientBluetoothTag = await client.ClientBluetoothTag(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
			if (clientBluetoothTag != null && clientBluetoothTag.DeviceAddress.Equals(e.Address.Replace(":", ""), StringComparison.OrdinalIgnoreCase))
			{
				Logger.Info(DEBUG_TAG, $@"Found the expected Bluetooth tag: {clientBluetoothTag.DeviceAddress}", "DiscoverBluetoothTagsRequest_DiscoveredObject");
				discoverBluetoothTagsRequest?.Cancel();
			}
		}

		/// <summary>
		/// The target page's InitializePage is awaited before PushAsync, so the page is filled when
		/// it appears. Progress is hidden only after the push.
		/// </summary>
		private async Task MangageLocks()
		{
			// This is not an operation so we set its value to false.
			await SharedAppUI.Current.NavigationService.ShowProgress(string.Empty);
			SelectLockToManagePage selectLockToManagePage = new SelectLockToManagePage(client);
			await selectLockToManagePage.InitializePage();
			await SharedAppUI.Current.NavigationService.PushAsync(selectLockToManagePage);
			await SharedAppUI.Current.NavigationService.HideProgress(false);
		}

		/// <summary>
		/// The shared path for client locks, key safes and medicine cabinets. It pauses the request
		/// timer and runs the request for the client. It hides progress before any popup appears.
		/// It then either opens the critical firmware popup or offers a B3Fota upgrade. In finally
		/// it resumes the timer and reports the result, unless the firmware popup has taken over
		/// reporting.
		/// </summary>
		private async Task DoClientLockOperation(Lock lockDevice, LockControlRequestType op)
		{
			PIUI.AllowUICleanUp = false;
			// When set, the popup's completed or failed event reports the page result, so finally
			// skips it and the result is raised once, after the upgrade flow ends.
			bool criticalFirmwareTriggered = false;
			bool lockOperationSuccess = false;
			try
			{
				SharedAppUI.Current.NavigationService.SetProgressMessage($"{SharedResource.TextClientUnlockingInProgress} {client.Fullname}");
				AbstractDalviDexSharedUI.Core.RequestTimerPause();
				LockControlResponse lockControlResponse = await Common.DoClientLockOperation(lockDevice, new List<String> { client.ObjectId }, op, this, true, true, false);
				// Success requires a non-null response that was not cancelled and whose
				// LockEngineControlSuccessfull is true. A null or cancelled response counts as
				// failure.
				lockOperationSuccess = lockControlResponse != null && !lockControlResponse.HasBeenCancelled && lockControlResponse.LockEngineControlSuccessfull;
				// Always hide progress before showing other popup!
				await SharedAppUI.Current.NavigationService.HideProgress(lockOperationSuccess);
				// Comparing with true also covers a null response, which skips the popup.
				if (lockControlResponse?.CriticalFirmwareUpgradeNeeded == true)
				{
					criticalFirmwareTriggered = true;
					// Trigger the critical fimrware upgrade popup
					PerformFirmwareUpgradePopup firmwareUpgradePopup = new PerformFirmwareUpgradePopup(lockDevice.ObjectId, client.ObjectId);
					// Both handlers report the lock operation's outcome, not the upgrade's. If the
					// lock succeeded but the upgrade failed, LockControlCompleted is still raised
					// with the lock's DeviceAddress.
					firmwareUpgradePopup.FirmwareUpgradeCompleted += (sender, e) => TriggerPageResult(lockOperationSuccess, lockDevice.DeviceAddress);
					firmwareUpgradePopup.FirmwareUpgradeFailed += (sender, e) => TriggerPageResult(lockOperationSuccess, lockDevice.DeviceAddress);
					await firmwareUpgradePopup.InitializePage();
					await SharedAppUI.Current.NavigationService.PushPopupAsync(firmwareUpgradePopup);
				}
				// Offered only when the transfer completed, the user's permissions allow applying
				// B3Fota firmware, and no critical popup was opened here, so the user never gets
				// two firmware prompts from one operation.
				if (lockControlResponse?.B3fotaTransferCompleted == true && AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization.Permissions.EnableApplyB3FotaFirmware && !criticalFirmwareTriggered)
				{
					// Ask if new firmware should be applied
					var upgradeFirmware = await SharedAppUI.Current.NavigationService.AskQuestion(this, SharedResource.TextB3FotaApplyFirmwareQuestionTitle, SharedResource.TextB3FotaApplyFirmwareQuestionMessage, SharedResource.ButtonUpgrade, SharedResource.TextLater);
					if (upgradeFirmware)
					{
						// The accept and deny answers are recorded as separate analytics events
						// before or without applying firmware.
						AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("B3Fota Apply Firmware User Accepted", null);
						await Common.DoB3FotaApplyFirmware(lockDevice, new List<string> { client.ObjectId }, this);
					}
					else
					{
						AbstractDalviDexSharedUI.Core.Analytics.TrackEvent("B3Fota Apply Firmware User Denied", null);
					}
				}
			}
			catch (Exception exc)
			{
				// An exception from the lock request leaves lockOperationSuccess false, so finally
				// reports a failure after this alert.
				await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exc);
			}
			finally
			{
				// Resumed in finally so the pause above is undone on every exit path.
				AbstractDalviDexSharedUI.Core.RequestTimerResume();
				if (!criticalFirmwareTriggered)
				{
					TriggerPageResult(lockOperationSuccess, lockDevice.DeviceAddress);
				}
			}
		}

		/// <summary>
		/// Re-enables UI cleanup, then raises LockControlCompleted with the device address on
		/// success, or OnPageFailed with a generic exception on failure. The firmware popup lambdas
		/// ignore the returned value.
		/// </summary>
		private bool TriggerPageResult(bool operationSuccess, string deviceAddressControlled)
		{
			PIUI.AllowUICleanUp = true;
			if (operationSuccess)
			{
				LockControlCompleted?.Invoke(this, deviceAddressControlled);
				return true;
			}
			else
			{
				OnPageFailed(this, new Exception("Exception when triggering page result."));
				return true;
			}
		}

		/// <summary>
		/// A lock may appear in more than one repeater, so every repeater is scanned and every item
		/// whose lock ObjectId matches the updated lock is refreshed.
		/// </summary>
		private void ActiveWorkspace_LockBatteryStatusChanged(object sender, LockBatteryStatusChangedEventArgs e)
		{
			foreach (DeviceControlItem item in clientLocksRepeater.ItemsSource)
			{
				if (item.Item.ObjectId == e.UpdatedLock.ObjectId)
				{
					item.RefreshLock(e.UpdatedLock);
				}
			}
			foreach (DeviceControlItem item in clientLocationsRepeater.ItemsSource)
			{
				if (item.Item.ObjectId == e.UpdatedLock.ObjectId)
				{
					item.RefreshLock(e.UpdatedLock);
				}
			}
			foreach (DeviceControlItem item in clientKeysafesRepeater.ItemsSource)
			{
				if (item.Item.ObjectId == e.UpdatedLock.ObjectId)
				{
					item.RefreshLock(e.UpdatedLock);
				}
			}
			foreach (DeviceControlItem item in clientMedicineCabinetsRepeater.ItemsSource)
			{
				if (item.Item.ObjectId == e.UpdatedLock.ObjectId)
				{
					item.RefreshLock(e.UpdatedLock);
				}
			}
		}

		#region implementation / AbstractDalviDexPIPage

		/// <summary>
		/// Loads the client's key safes, locations, locks, medicine cabinets and Bluetooth tag from
		/// DigitalKeyManager.Model. It then chooses between the placeholder and the device list and
		/// builds one item list per section according to deviceControlRestrictions. Sections that
		/// get nothing have their headers hidden. Finally it subscribes to battery updates and
		/// hands the lists to the repeaters on the main thread.
		/// </summary>
		public override async Task InitializePage()
		{
			Logger.Info(DEBUG_TAG, "Page is initializing");
			KeySafeCollection clientKeysafes = await client.ClientKeySafes(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
			LocationCollection clientLocations = await client.ClientLocations(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
			LockCollection clientLocks = await client.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
			MedicineCabinetCollection clientMedicineCabinets = await client.ClientMedicineCabinets(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization);
			BluetoothTag clientBluetoothTag = await client.ClientBluetoothTag(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);

			// Hide all controls if no lock or key safe is configured
			if (clientLocks.Count <= 0 && clientKeysafes.Count <= 0 && clientLocations.Count <= 0 && clientMedicineCabinets.Count <= 0 && clientBluetoothTag == null)
			{
				noClientDevicesLayout.IsVisible = true;
				clientDevicesScrollView.IsVisible = false;
			}
			else
			{
				noClientDevicesLayout.IsVisible = false;
				clientDevicesScrollView.IsVisible = true;
				// With only a tag there are no locks to manage, so the manage-locks link is
				// hidden.
				if (clientLocks.Count <= 0 && clientKeysafes.Count <= 0 && clientLocations.Count <= 0 && clientMedicineCabinets.Count <= 0 && clientBluetoothTag != null)
				{
					manageLocksLayout.IsVisible = false;
				}
			}

			List<DeviceControlItem> clientControlItems = new List<DeviceControlItem>();
			// Client locks appear under ShowEverything, OnlyForStartVisit and OnlyForEndVisit. Any
			// other restriction hides the header and leaves the list empty.
			if (clientLocks.Count > 0 && (deviceControlRestrictions == DeviceControlRestrictions.ShowEverything || deviceControlRestrictions == DeviceControlRestrictions.OnlyForStartVisit || deviceControlRestrictions == DeviceControlRestrictions.OnlyForEndVisit))
			{
				foreach (Lock clientLock in clientLocks)
				{
					string serialNumber = string.Empty;
					// The serial number is shown only when the client has more than one lock, so
					// several locks can be told apart. A single lock gets an empty string.
					if (clientLocks.Count > 1)
					{
						serialNumber = clientLock.SerialNumber;
					}
					// For client locks the serial number is the fourth argument and the fifth is
					// empty. Key safes and cabinets pass their description fourth and the serial
					// fifth.
					DeviceControlItem deviceControlItem = DeviceControlItem.CreateDeviceControlItem(clientLock, client.ObjectId, true, serialNumber, "");
					// Override required button on repeater if restriction is OnlyForStartVisit
					if (deviceControlRestrictions == DeviceControlRestrictions.OnlyForStartVisit)
					{
						deviceControlItem.OverrideLockButtonVisibility = false;
						deviceControlItem.OverrideDepartureButtonVisibility = false;
					}
					// Override required button on repeater if restriction is OnlyForEndVisit
					else if (deviceControlRestrictions == DeviceControlRestrictions.OnlyForEndVisit)
					{
						deviceControlItem.OverrideUnlockButtonVisibility = false;
						deviceControlItem.OverrideArrivalButtonVisibility = false;
					}
					else
					{
						deviceControlItem.OverrideArrivalButtonVisibility = false;
						deviceControlItem.OverrideDepartureButtonVisibility = false;
					}

					clientControlItems.Add(deviceControlItem);
				}
			}
			else
			{
				clientLocksHeaderLabel.IsVisible = false;
			}

			// The tag section appears only under the two visit restrictions, not under
			// ShowEverything, and then keeps only the matching button.
			if (clientBluetoothTag != null && (deviceControlRestrictions == DeviceControlRestrictions.OnlyForStartVisit || deviceControlRestrictions == DeviceControlRestrictions.OnlyForEndVisit))
			{
				// Only show arrival button on Bluetooth tag if restriction is set to OnlyForStartVisit
				if (deviceControlRestrictions == DeviceControlRestrictions.OnlyForStartVisit)
				{
					bluetoothTagDepartureButton.IsVisible = false;
				}
				// Only show departure button on Bluetooth tag if restriction is set to OnlyForEndVisit
				else if (deviceControlRestrictions == DeviceControlRestrictions.OnlyForEndVisit)
				{
					bluetoothTagArrivalButton.IsVisible = false;
				}
			}
			else
			{
				clientBluetoothTagHeaderLabel.IsVisible = false;
				clientBluetoothButtonRegistrationButtons.IsVisible = false;
			}

			List<DeviceControlItem> keysafesControlItems = new List<DeviceControlItem>();
			if (clientKeysafes.Count > 0 && (deviceControlRestrictions == DeviceControlRestrictions.ShowEverything || deviceControlRestrictions == DeviceControlRestrictions.OnlyForStartVisit || deviceControlRestrictions == DeviceControlRestrictions.OnlyForEndVisit))
			{
				foreach (KeySafe keysafe in clientKeysafes)
				{
					LockCollection keysafeLocks = await keysafe.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
					foreach (Lock keysafeLock in keysafeLocks)
					{
						string serialNumber = string.Empty;
						if (keysafeLocks.Count > 1)
						{
							serialNumber = keysafeLock.SerialNumber;
						}
						DeviceControlItem deviceControlItem = DeviceControlItem.CreateDeviceControlItem(keysafeLock, keysafe.ObjectId, true, keysafe.Description, serialNumber);
						// Unlike client locks, OnlyForEndVisit hides only the arrival button here,
						// so a key safe keeps unlock, lock and departure at the end of a visit.
						if (deviceControlRestrictions == DeviceControlRestrictions.OnlyForStartVisit)
						{
							deviceControlItem.OverrideLockButtonVisibility = false;
							deviceControlItem.OverrideDepartureButtonVisibility = false;
						}
						else if (deviceControlRestrictions == DeviceControlRestrictions.OnlyForEndVisit)
						{
							deviceControlItem.OverrideArrivalButtonVisibility = false;
						}
						else
						{
							deviceControlItem.OverrideArrivalButtonVisibility = false;
							deviceControlItem.OverrideDepartureButtonVisibility = false;
						}

						keysafesControlItems.Add(deviceControlItem);
					}
				}
			}
			else
			{
				clientKeySafesHeaderLayout.IsVisible = false;
			}
			
			List<DeviceControlItem> medicineCabinetsControlItems = new List<DeviceControlItem>();
			// Medicine cabinets appear under ShowEverything or OnlyMedicalCabinets, with no button
			// overrides.
			if (clientMedicineCabinets.Count > 0 && (deviceControlRestrictions == DeviceControlRestrictions.ShowEverything || deviceControlRestrictions == DeviceControlRestrictions.OnlyMedicalCabinets))
			{
				foreach (MedicineCabinet clientMedicineCabinet in clientMedicineCabinets)
				{
					LockCollection medicineCabinetLocks = await clientMedicineCabinet.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
					foreach (Lock medicineCabinetLock in medicineCabinetLocks)
					{
						string serialNumber = string.Empty;
						if (medicineCabinetLocks.Count > 1)
						{
							serialNumber = medicineCabinetLock.SerialNumber;
						}
						DeviceControlItem deviceControlItem = DeviceControlItem.CreateDeviceControlItem(medicineCabinetLock, clientMedicineCabinet.ObjectId, true, clientMedicineCabinet.Description, serialNumber);

						medicineCabinetsControlItems.Add(deviceControlItem);
					}
				}
			}
			else
			{
				clientMedicineCabinetsHeaderLayout.IsVisible = false;
			}

			List<DeviceControlItem> locationControlItems = new List<DeviceControlItem>();
			// Locations appear under ShowEverything or OnlyLocations. Serial numbers are never
			// added for them.
			if (clientLocations.Count > 0 && (deviceControlRestrictions == DeviceControlRestrictions.ShowEverything || deviceControlRestrictions == DeviceControlRestrictions.OnlyLocations))
			{
				foreach (Location location in clientLocations)
				{
					LockCollection locationLocks = await location.GetLocks(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model);
					foreach (Lock locationLock in locationLocks)
					{
						// For a client flagged for confidentiality, the label shows the lock
						// placement instead of the location's full name. The description is the
						// fifth argument.
						DeviceControlItem deviceControlItem = DeviceControlItem.CreateDeviceControlItem(locationLock, location.ObjectId, true, !client.IsConfidentialityFlagged ? location.Fullname : location.LockPlacement, location.Description);
						locationControlItems.Add(deviceControlItem);
					}
				}
			}
			else
			{
				clientLocationHeaderLayout.IsVisible = false;
			}

			//Subscribe to battery status updates
			AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.LockBatteryStatusChanged += ActiveWorkspace_LockBatteryStatusChanged;
			// ItemsSource is assigned on the main thread because the awaits above may have resumed
			// elsewhere. ForceLayout re-measures each repeater after its items change.
			Device.BeginInvokeOnMainThread(() =>
			{
				clientLocksRepeater.ItemsSource = clientControlItems;
				clientLocksRepeater.ForceLayout();
				clientKeysafesRepeater.ItemsSource = keysafesControlItems;
				clientKeysafesRepeater.ForceLayout();
				clientMedicineCabinetsRepeater.ItemsSource = medicineCabinetsControlItems;
				clientMedicineCabinetsRepeater.ForceLayout();
				clientLocationsRepeater.ItemsSource = locationControlItems;
				clientLocationsRepeater.ForceLayout();
			});
		}

		#endregion

		/// <summary>
		/// When digital key management is enabled and CoreInfo reports that a critical battery lock
		/// blocks lock communication, the client's devices are checked for discharged batteries. A
		/// null CoreInfo skips the check through the comparison with true.
		/// </summary>
		public override async Task PagePushed()
		{
			await base.PagePushed();
			if (AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization.Permissions.IsDigitalKeyManagementEnabled)
			{
				// Since being near a critical bettery lock, will cancel the complete sync operation, we check on push if any critical lock is near, for specific client
				if (AbstractDalviDexSharedUI.Core.CoreInfo?.IsCriticalBatteryDenyLockCommunication == true)
				{
					// The client is included first because it holds its own locks, followed by its
					// key safes, locations and medicine cabinets.
					List<RenritoObjectHolder> clientDevices = new List<RenritoObjectHolder> { client };
					clientDevices.AddRange(await client.ClientKeySafes(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model));
					clientDevices.AddRange(await client.ClientLocations(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model));
					clientDevices.AddRange(await client.ClientMedicineCabinets(AbstractDalviDexSharedUI.Core.DigitalKeyManager.Model, AbstractDalviDexSharedUI.Core.DigitalKeyManager.Authorization));
					// Trigger check and handling
					await Common.CheckAndShowDischargedBatteryPopup(clientDevices);
				}
			}
		}

		/// <summary>
		/// Counterpart of InitializePage. It removes the battery handler from the current workspace
		/// so updates stop reaching this page, then disposes the four repeaters before the base
		/// cleanup.
		/// </summary>
		public override void CleanUpPage()
		{
			AbstractDalviDexSharedUI.Core.DigitalKeyManager.CurrentWorkspace.LockBatteryStatusChanged -= ActiveWorkspace_LockBatteryStatusChanged;
			clientLocksRepeater?.Dispose();
			clientKeysafesRepeater?.Dispose();
			clientLocationsRepeater?.Dispose();
			clientMedicineCabinetsRepeater?.Dispose();
			base.CleanUpPage();
		}
	}
}
