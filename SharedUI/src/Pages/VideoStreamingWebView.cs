/*
 * WebView subclass that adds no members of its own, so it behaves as a plain WebView.
 */
using Xamarin.Forms;
using SharedCore;
using SharedCore.Logging;
using SharedCore.Model;
using SharedResources.AutomationIds;
using SharedResources.Resources;
using SharedUI.Controls;
using SharedUI.Helpers;

namespace SharedUI.Pages 
{
	public class VideoStreamingWebView : WebView
	{
		public VideoStreamingWebView()
		{
		}
	}
}
