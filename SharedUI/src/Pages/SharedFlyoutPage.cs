/*
 * Subclasses FlyoutPage and hides its Flyout and Detail with versions that raise change events.
 * The Flyout setter styles each newly assigned menu page, and the Detail property accepts only a
 * CustomNavigationPage. OnPageAppearing is signalled on every appearance so a waiting thread can
 * continue.
 */
using SharedResources.AutomationIds;
using SharedResources.Styles;
using System;
using System.Threading;
using Xamarin.Forms;

namespace SharedUI.Pages
{
	public class DetailNavigationPageChangedEventArgs : EventArgs
	{
		public CustomNavigationPage OldCustomNavigationPage { get; }
		public CustomNavigationPage NewCustomNavigationPage { get; }

		internal DetailNavigationPageChangedEventArgs(CustomNavigationPage oldNavigationPage, CustomNavigationPage newNavigationPage) : base()
		{
			OldCustomNavigationPage = oldNavigationPage;
			NewCustomNavigationPage = newNavigationPage;
		}
	}

	public class SharedFlyoutPage : FlyoutPage
	{
		public event EventHandler<Page> MasterPageChanged;
		internal event EventHandler<DetailNavigationPageChangedEventArgs> DetailNavigationPageChanged;
		public new Page Flyout
		{
			get
			{
				return base.Flyout;
			}
			set
			{
				// Runs only when a different page is assigned; it sets the icon and automation id,
				// overwrites the title with "Master", and raises MasterPageChanged.
				if (base.Flyout != value)
				{
					base.Flyout = value;
					base.Flyout.IconImageSource = SharedControls.LoadIconAsSource("\uE998", SharedStyles.NavigationBarContentColor, 24);
					base.Flyout.IconImageSource.AutomationId = AutomationIds.Shared.SharedFlyoutMenuPage.HamburgerButton;
					base.Flyout.Title = "Master";
					MasterPageChanged?.Invoke(this, value);
				}
			}
		}

		public new CustomNavigationPage Detail
		{
			get
			{
				if (base.Detail is CustomNavigationPage page)
					return page;

				// The getter throws when the base Detail is not a CustomNavigationPage.
				throw new Exception($"{nameof(Detail)} must be of type {nameof(CustomNavigationPage)}");
			}
			set
			{
				// oldPage is null when the previous detail was missing or not a
				// CustomNavigationPage. The event is raised even when the same page is assigned
				// again.
				var oldPage = base.Detail as CustomNavigationPage;
				base.Detail = value;

				DetailNavigationPageChangedEventArgs args = new DetailNavigationPageChangedEventArgs(oldPage, value);
				DetailNavigationPageChanged?.Invoke(this, args);
			}
		}

		/// <summary>
		/// Each Set releases a single waiting thread and then resets automatically.
		/// </summary>
		public AutoResetEvent OnPageAppearing { get; private set; } = new AutoResetEvent(false);

		protected SharedFlyoutPage(Page flyoutMenu, AbstractRenritoPage initialDetailPage)
		{
			// Gives an untitled menu a default title before it is assigned; the Flyout setter then
			// replaces it with "Master".
			if(String.IsNullOrEmpty(flyoutMenu.Title))
			{
				flyoutMenu.Title = "Menu";
			}

			Flyout = flyoutMenu;
			Detail = new CustomNavigationPage(initialDetailPage);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			OnPageAppearing.Set();
		}

	}
}
