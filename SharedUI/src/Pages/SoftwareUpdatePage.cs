/*
 * Modal page that offers an available app upgrade, listing the version, the install source for
 * company hub or App Center updates, any release notes and instructions in a scroll area above two
 * buttons. Choosing to update shows a progress indicator and sends an update request through the
 * core request pipeline. It then raises UpgradeStarted, or shows an error alert and raises
 * UpgradeFailed. Choosing to skip raises UpgradeDelayed and closes the modal. Callers learn the
 * outcome only through these three events.
 */
using System;
using SharedCore.Device;
using Xamarin.Forms;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Request;
using SharedCore.Response;
using SharedResources.AutomationIds;
using SharedResources.Images;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI.Helpers;

namespace SharedUI.Pages
{
	public class SoftwareUpdatePage : AbstractRenritoModalPage
	{
		private const string DEBUG_TAG = nameof(SoftwareUpdatePage);

		/// <summary>
		/// Raised with true just before the modal is popped when the user skips.
		/// </summary>
		public event EventHandler<bool> UpgradeDelayed;
		public event EventHandler<bool> UpgradeStarted;
		public event EventHandler<Exception> UpgradeFailed;

		/// <summary>
		/// Held as a field so the skip handler can disable it.
		/// </summary>
		private readonly Button skipButton;
		private readonly SoftwareUpgradeInformation softwareUpgradeInformation;
		
		public SoftwareUpdatePage(SoftwareUpgradeInformation softwareUpgradeInformation)
		: base(false, false)
		{
			PageTitle = SharedResource.ButtonUpgrade;
			AutomationId = AutomationIds.Shared.SoftwareUpdatePage.Page;
			BackgroundImageSource = SharedControls.LoadImageSource(SharedImages.BackgroundImage);

			this.softwareUpgradeInformation = softwareUpgradeInformation;

			// Row 0 takes all remaining height for the scrolling text, while rows 1 and 2 size to
			// the update and skip buttons.
			var grid = new Grid
			{
				Padding = SharedStyles.GetThickness16(true, false, true, true),
				RowDefinitions =
				{
					new RowDefinition() { Height = GridLength.Star },
					new RowDefinition() { Height = GridLength.Auto },
					new RowDefinition() { Height = GridLength.Auto }
				}
			};

			var mainLayout = SharedControls.GetMainLayout();
			mainLayout.Spacing = 8;
			mainLayout.BackgroundColor = Color.Transparent;
			mainLayout.Orientation = StackOrientation.Vertical;

			var updateNowButton = new SharedUI.Controls.Buttons.RenritoButton
			{
				Text = SharedResource.ButtonUpgrade,
				AutomationId = AutomationIds.Shared.SoftwareUpdatePage.UpdateNowButton
			};
			updateNowButton.Clicked += UpdateButton_Clicked;

			skipButton = new SharedUI.Controls.Buttons.RenritoButton
			{
				Text = SharedResource.ButtonUpgradeLater,
				AutomationId = AutomationIds.Shared.SoftwareUpdatePage.UpdateLaterButton
			};
			skipButton.Clicked += SkipButton_Clicked;

			mainLayout.Children.Add(SharedControls.GetSpacerLarge(Color.Transparent));
			mainLayout.Children.Add(SharedControls.GetLabelCenter(SharedResource.TextNewAppVersionAvaible, NamedSize.Large));
			mainLayout.Children.Add(SharedControls.GetLabelCenter(softwareUpgradeInformation.Version.ToString(), NamedSize.Medium));

			// The source label appears only for these two installation source types.
			if (softwareUpgradeInformation.UpdateType == InstallationSourceType.CompanyHub || softwareUpgradeInformation.UpdateType == InstallationSourceType.AppCenter) {
				mainLayout.Children.Add(SharedControls.GetLabelCenter(softwareUpgradeInformation.UpdateType.ToString(), NamedSize.Medium));
			}

			// Release notes are left out when they are null, empty or only whitespace.
			if (!string.IsNullOrWhiteSpace(softwareUpgradeInformation.AvailableVersionReleaseNotes))
			{
				mainLayout.Children.Add(SharedControls.GetLabelCenter(softwareUpgradeInformation.AvailableVersionReleaseNotes, NamedSize.Medium));
			}

			mainLayout.Children.Add(SharedControls.GetLabelCenter(SharedResource.TextAppUpgradeInstructions, NamedSize.Medium));
			
			var scroll = new ScrollView
			{
				Content = mainLayout
			};
			
			grid.AddChild(scroll, 0, 0, 1, 1);
			grid.AddChild(updateNowButton, 1, 0, 1, 1);
			grid.AddChild(skipButton, 2, 0, 1, 1);
			Content = grid;
		}
		
		private async void SkipButton_Clicked(object sender, EventArgs e)
		{
			// Disabled first so further taps while the pop is pending cannot raise UpgradeDelayed
			// again.
			skipButton.IsEnabled = false;
			UpgradeDelayed?.Invoke(this, true);
			await SharedAppUI.Current.NavigationService.PopModalAsync();
		}

		private async void UpdateButton_Clicked(object sender, EventArgs e)
		{
			await SharedAppUI.Current.NavigationService.ShowProgress(SharedResource.TextUpgrading, false);

			// The exception is kept rather than reported inside the catch, so the progress
			// indicator is hidden before either outcome is signalled.
			Exception exception = null;
			try
			{
				var upgradeRequest = new UpdateApplicationSoftwareRequest {
					SoftwareUpgradeInformation = this.softwareUpgradeInformation
				};
				// Trigger software update
				await SharedAppUI.Core.ProcessRequest<UpdateApplicationSoftwareRequest, UpdateApplicationSoftwareResponse>(upgradeRequest);
			}
			catch (Exception ex)
			{
				exception = ex;
				Logger.Error(DEBUG_TAG, $"Unhandled Exception when triggering app upgrade. Exception: {exception}", exception);
			}

			// Reached on both success and failure, since every exception from the request is
			// caught above.
			await SharedAppUI.Current.NavigationService.HideProgress(false);

			if (exception != null)
			{
				// The alert is awaited before UpgradeFailed is raised, so subscribers run after
				// the alert call completes.
				await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, exception);
				UpgradeFailed?.Invoke(this, exception);
			}
			else
			{
				UpgradeStarted?.Invoke(this, true);
			}
		}

		#region Page methods
		
		public override System.Threading.Tasks.Task InitializePage() {
			Logger.Info(DEBUG_TAG, "Page is initializing");
			return System.Threading.Tasks.Task.CompletedTask;
		}

		/// <summary>
		/// Clears only UpgradeDelayed subscribers, while UpgradeStarted and UpgradeFailed handlers
		/// stay attached.
		/// </summary>
		public override void CleanUpPage() {
			UpgradeDelayed = null;
		}

		#endregion
	}
}
