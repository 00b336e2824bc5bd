/*
 * Shows a web view that loads a login page and watches every navigation. A URL beginning with the
 * callback prefix is handed to the core as an inter-app URL without waiting; any other non-http
 * URL is cancelled and given to the system launcher. All remaining URLs load normally. Cookies are
 * cleared when the page is built, and the start URL is loaded only on the first PagePushed.
 */
using SharedResources.AutomationIds;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedResources.Resources;
using SharedResources.Styles;
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace SharedUI.Pages
{
	public class SamlLoginPage : AbstractRenritoModalPage
	{
		private const string DEBUG_TAG = nameof(SamlLoginPage);

		private readonly WebView ServiceProviderWebView;
		private readonly string ServiceProviderUrl;
		private readonly string callback;

		private bool serviceProviderUrlHasBeenSet = false;

		public SamlLoginPage(string serviceProviderUrl, string callback) : base(enableNavigationBar: true)
		{
			PageTitle = $"{SharedResource.TextLoginPageTitle}";
			AutomationId = AutomationIds.Shared.SamlLoginPage.Page;

			DependencyService.Get<IClearCookies>().Clear();

			ServiceProviderUrl = serviceProviderUrl;
			this.callback = callback;

			var baseGrid = SharedControls.GetGrid();
			baseGrid.BackgroundColor = SharedStyles.BackgroundGrayColor;

			ServiceProviderWebView = new WebView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
			ServiceProviderWebView.Navigating += ServiceProviderWebView_Navigating;

			baseGrid.Children.Add(ServiceProviderWebView, 0, 0);

			Content = baseGrid;
		}

		private async void ServiceProviderWebView_Navigating(object sender, WebNavigatingEventArgs navigatingEvent)
		{
			var url = navigatingEvent.Url;
			// The callback check comes first, so a callback URL with a non-http scheme is parsed
			// by the core rather than passed to the launcher.
			if (!string.IsNullOrEmpty(url) && url.StartsWith(callback))
			{
				ParseInterAppCommUrlRequest request = new ParseInterAppCommUrlRequest() { InterAppUrl = url };

				// Not required to wait for this to finish, don't want to block user from continuing and trying again
				SharedAppUI.Core.ProcessRequest<ParseInterAppCommUrlRequest, ParseInterAppCommUrlResponse>(request).ForgetOrThrow(nameof(ServiceProviderWebView_Navigating));
			}
			else if (!string.IsNullOrEmpty(url) && !url.StartsWith("http"))
			{
				navigatingEvent.Cancel = true;

				// The Uri constructor throws on a malformed URL, so it is built inside the try
				// block.
				try
				{
					Uri navigationUri = new Uri(url);
					await SharedEssentials.GetLauncher.OpenAsync(navigationUri);
				}
				catch (Exception e)
				{
					Logger.Debug(DEBUG_TAG, $"Exception {e}");
					Logger.Info(DEBUG_TAG, $"Failed to open Uri: {url}");

					// After a failed launch, the web view steps back when it can, and the user is
					// told the link could not be opened.
					if (ServiceProviderWebView.CanGoBack)
					{
						ServiceProviderWebView.GoBack();
					}

					await SharedAppUI.Current.NavigationService.ShowAlert(this, SharedResource.TextUnableToOpenDeepLink, null);
				}
			}
		}

		public override Task PagePushed()
		{
			// The flag stops a repeated PagePushed from reloading the start URL and restarting the
			// login.
			if (!serviceProviderUrlHasBeenSet)
			{
				ServiceProviderWebView.Source = ServiceProviderUrl;
				serviceProviderUrlHasBeenSet = true;
			}

			return base.PagePushed();
		}

		public override Task InitializePage()
		{
			Logger.Info(DEBUG_TAG, "Page is initializing");
			return Task.CompletedTask;
		}

		public override void CleanUpPage()
		{
			Logger.Info(DEBUG_TAG, "Page is cleaning up");
		}
	}
}
