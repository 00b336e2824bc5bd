using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using SharedCore.Logging;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Pages;
using SharedUI.Popup;
using Xamarin.Forms;

namespace DalviDexSharedUI.Pages
{
    /// <summary>
    /// Popup that lets this phone help a colleague's phone find its Bluetooth address: it waits
    /// for the other phone to connect (HelpFriendAssistantRequest) until that phone is helped, the
    /// user cancels, or it fails, and then closes itself.
    /// </summary>
    public class HelpMyFriendPage : AbstractPopupPage
    {
        private const string DEBUG_TAG = "HelpMyFriendPage";

        private readonly Label statusLabel;
        private readonly Label cancelLabel;
        private HelpFriendAssistantRequest helpFriendAssistantRequest;
        private bool hasStarted;

        public HelpMyFriendPage()
        {
            Animation = new UserAnimation();

            var layout = SharedControls.GetStackLayout();
            layout.Padding = SharedStyles.GetThickness16();
            layout.Spacing = 8;

            statusLabel = SharedControls.GetLabelCenter(SharedResource.TextWaitingForConnection, NamedSize.Medium);
            cancelLabel = SharedControls.GetLabelRight(SharedResource.ButtonCancel, NamedSize.Medium, 0, SharedStyles.BlueMonday);
            cancelLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(CancelLabel_Clicked) });

            layout.Children.Add(SharedControls.GetHeaderLabel(SharedResource.TextHelpAFriend));
            layout.Children.Add(SharedControls.GetLabel(SharedResource.TextHelpAFriendLine2, NamedSize.Small));
            layout.Children.Add(statusLabel);
            layout.Children.Add(new ActivityIndicator { IsRunning = true, Color = SharedStyles.PrimaryTextColor, HeightRequest = 50 });
            layout.Children.Add(cancelLabel);

            var frame = SharedControls.GetFrame(layout);
            frame.Margin = SharedStyles.GetThickness32(left: true, top: false, right: true, bottom: false);
            frame.VerticalOptions = LayoutOptions.Center;
            Content = frame;
        }

        protected override async Task OnAppearingAnimationEndAsync()
        {
            await base.OnAppearingAnimationEndAsync();

            // The appearing animation can end more than once; only the first starts the help.
            if (!hasStarted)
            {
                hasStarted = true;
                await HelpFriend();
            }
        }

        private async Task HelpFriend()
        {
            try
            {
                helpFriendAssistantRequest = new HelpFriendAssistantRequest();
                var response = await AbstractDalviDexSharedUI.Core.ProcessRequest<HelpFriendAssistantRequest, HelpFriendResponse>(helpFriendAssistantRequest);

                if (!response.HasBeenCancelled && string.IsNullOrEmpty(response.RemoteDeviceAddress))
                {
                    await SharedAppUI.Current.NavigationService.ShowAlert(this, SharedResource.TextCouldNotFindAFriend);
                }
                else
                {
                    Logger.Info(DEBUG_TAG, $"Help a friend ended, cancelled: {response.HasBeenCancelled}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Exception during HelpFriendAssistantRequest: {ex}", ex);
                await SharedAppUI.Current.NavigationService.ShowErrorAlert(this, ex);
            }

            await SharedAppUI.Current.NavigationService.PopPopupAsync();
        }

        private void CancelLabel_Clicked()
        {
            // The request ends by itself once cancelled, and the popup then closes.
            if (helpFriendAssistantRequest != null && helpFriendAssistantRequest.Cancel())
            {
                cancelLabel.IsVisible = false;
                statusLabel.Text = SharedResource.TextAborting;
            }
        }

        public override Task InitializePage() => Task.CompletedTask;

        public override void CleanUpPage()
        {
        }
    }
}
