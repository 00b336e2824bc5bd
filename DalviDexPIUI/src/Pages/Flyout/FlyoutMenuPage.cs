/*
 * Builds the side menu as a scrollable vertical stack of tappable segments whose commands and
 * visibility are bound to a FlyoutMenuViewModel created in the constructor. The view model must
 * exist before the layout is built, because some controls read ViewModel directly (the change-log
 * command and the special-features binding source) instead of going through bindings. The stack
 * holds, in order, a header image, upgrade, help-a-friend and about segments, a spacer, a framed
 * videos segment, a troubleshooting dropdown and a special-features dropdown.
 */
using FFImageLoading.Forms;
using SharedResources.AutomationIds;
using SharedResources.AutomationIds.SharedUI;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using SharedUI.Controls;
using SharedUI.Controls.InformationSegments;
using SharedUI.DropDownLists;
using SharedUI.Pages;
using SharedUI.ViewModels;
using Xamarin.Forms;
using TellaRen.Helpers;
using DalviDexPIUI.ViewModels;
using DalviDexSharedUI;
using DalviDexSharedUI.Helpers;
using DalviDexSharedUI.Pages;

namespace DalviDexPIUI.Pages.Flyout
{
    internal class FlyoutMenuPage : ContentPage
    {
        #region Constructor 

        public FlyoutMenuPage()
        {
            //---------------------------------------------------
            // set page title and icon
            //---------------------------------------------------
            IconImageSource = SharedUI.SharedControls.LoadIconAsSource("\ue90f", SharedStyles.SnowWhite, 24);
            // Assigned before CreateLayout runs because CreateLayout dereferences ViewModel
            // directly; swapping these lines would throw a NullReferenceException while the layout
            // is built.
            ViewModel = new FlyoutMenuViewModel(PIUI.Current.NavigationService, AbstractDalviDexSharedUI.Core);
            Title = "Menu";
            Content = CreateLayout();
            // The nameof-based path bindings made in CreateLayout resolve against this context,
            // which the child controls inherit from the page.
            BindingContext = ViewModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get-only and set once in the constructor, so the page keeps the same view model for its
        /// whole lifetime.
        /// </summary>
        public FlyoutMenuViewModel ViewModel { get; }

        #endregion

        #region UI Component Creations

        /// <summary>
        /// Returns a ScrollView around the stack so the menu can scroll when its items are taller
        /// than the screen.
        /// </summary>
        private Layout CreateLayout()
        {
            //StackLayout placed in ScrollView
            var stackLayout = SharedControls.GetStackLayout();

            var titleImage = new Image();
            // The header picture comes from the view model's HeaderImageSource rather than a fixed
            // file, so it changes whenever that property raises a change.
            titleImage.SetBinding(Image.SourceProperty, nameof(ViewModel.HeaderImageSource));
            titleImage.Aspect = Aspect.AspectFill;
            stackLayout.Children.Add(titleImage);

            var upgradeAppButton = new InformationSegmentWithHeaderAndIcons(SharedResource.TextAppInfoUpgrade, SharedResource.TextAppInfoUpgradeDesc,
                                                                            SharedUI.SharedControls.LoadIconAsSource("\ue97d", null, 24), null,
                                                                            true)
            {
                AutomationId = AutomationIds.PI.CommonPI.FlyoutMenuPage.UpgradeAppButton
            };

            upgradeAppButton.SetBinding(InformationSegmentWithHeaderAndIcons.CommandProperty, nameof(ViewModel.UpgradeCommand));
            // Visibility follows ShowUpgradeSegment, so the row appears or disappears without
            // rebuilding the layout.
            upgradeAppButton.SetBinding(InformationSegmentWithHeaderAndIcons.IsVisibleProperty, nameof(ViewModel.ShowUpgradeSegment));
            stackLayout.Children.Add(upgradeAppButton);

            var helpAFriendSegment = new InformationSegmentWithIconAndIconButton(SharedResource.TextHelpAFriend,
                                                                                 SharedUI.SharedControls.LoadIconAsSource("\ue91b", null, 24),
                                                                                 SharedUI.SharedControls.LoadIconAsSource("\ue962", SharedStyles.BlueMonday, 24), SharedStyles.BlueMonday12)
            {
                AutomationId = AutomationIds.PI.CommonPI.FlyoutMenuPage.HelpAFriendButton
            };

            helpAFriendSegment.SetBinding(InformationSegmentWithIconAndIconButton.CommandProperty, nameof(ViewModel.HelpAFriendCommand));
            helpAFriendSegment.SetBinding(InformationSegmentWithIconAndIconButton.IsVisibleProperty, nameof(ViewModel.ShowHelpAFriendSegment));
            // The icon button gets its own command, HelpAFriendInfoCommand, separate from the
            // row's HelpAFriendCommand, so tapping the icon and tapping the row run different
            // actions.
            helpAFriendSegment.IconButton.SetBinding(InformationSegmentWithIconAndIconButton.CommandProperty, nameof(ViewModel.HelpAFriendInfoCommand));
            stackLayout.Children.Add(helpAFriendSegment);

            var aboutButton = new InformationSegmentWithIcons(SharedResource.TextAppInfoAbout,
                                                              SharedUI.SharedControls.LoadIconAsSource("\uE92B", null, 24), SharedUI.SharedControls.LoadIconAsSource("\ue90b", null, 24))
            { AutomationId = AutomationIds.PI.CommonPI.FlyoutMenuPage.AboutButton };

            aboutButton.SetBinding(InformationSegmentWithIcons.CommandProperty, nameof(ViewModel.AboutCommand));
            stackLayout.Children.Add(aboutButton);

            var spacerView = SharedControls.GetSpacerMicro(SharedStyles.SpacingGrayColor);
            stackLayout.Children.Add(spacerView);

            var showVideosSegment = new InformationSegmentWithHeaderAndIcons(SharedResource.TextInstructionVideos,
                                                                             SharedResource.TextShortFilmsAboutPI,
                                                                             SharedUI.SharedControls.LoadIconAsSource("\ue91c", SharedStyles.TomatoRed, 24),
                                                                             SharedUI.SharedControls.LoadIconAsSource("\ue90b", null, 24), false)
            {
                BackgroundColor = SharedStyles.BlueMonday12,
                Padding = 8.0,
            };

            // Both text parts use the permanent primary text colour instead of the segment
            // defaults, to sit on the BlueMonday12 background set above.
            showVideosSegment.Header.TextColor = showVideosSegment.Information.TextColor = SharedStyles.PrimaryTextColorPermanent;
            showVideosSegment.SetBinding(InformationSegmentWithHeaderAndIcons.CommandProperty, nameof(ViewModel.ShowVideoListCommand));

            // Zero padding with an 8-unit corner radius and margin presents the videos segment as
            // a rounded card inset from the menu edges.
            var showVideosFrame = new Frame
            {
                Margin = 8.0,
                Padding = 0.0,
                CornerRadius = 8.0f,
                HasShadow = false,
                Content = showVideosSegment
            };

            stackLayout.Children.Add(showVideosFrame);

            // Not added to the stack directly; it becomes the expandable content of the
            // troubleshooting dropdown below. Its command is assigned once rather than bound, so a
            // later replacement of ChangeLogLevelCommand in the view model would not reach this
            // segment.
            var changeLogInfoSegment = new InformationSegmentWithHeaderAndIcons(SharedResources.Resources.SharedResource.ChangeLogLevelHeader,
                                                                                SharedResources.Resources.SharedResource.ChangeLogLevelText,
                                                                                SharedUI.SharedControls.LoadIconAsSource("\ue95d", null, 24), null, true)
            {
                Command = ViewModel.ChangeLogLevelCommand,
                AutomationId = AutomationIds.PI.CommonPI.FlyoutMenuPage.ChangeLogLevelButton
            };

            //---------------------------------------------------
            // add dropdown list: Troubleshooting
            //---------------------------------------------------
            var dropDownTemplate = new DropDownTemplate(SharedResource.DropDownTroubleshooting)
            {
                AutomationId = AutomationIds.PI.CommonPI.FlyoutMenuPage.TroubleshootingDropdown
            };

            // Pairs the troubleshooting header template with the change-log segment, which is
            // shown as the dropdown's body.
            var troubleshootingDropdownList = new DropdownList(dropDownTemplate, changeLogInfoSegment);
            stackLayout.Children.Add(troubleshootingDropdownList);

            //---------------------------------------------------
            // add "special features" dropdown list
            //---------------------------------------------------
            stackLayout.Children.Add(GetSpecialFeaturesLayout());

            // All segments live in one stack so their order above is the on-screen order.
            return new ScrollView { Content = stackLayout };
        }

        #endregion

        /// <summary>
        /// Builds the special-features dropdown around an initially empty submenu stack with
        /// spacing 1 on a grey background.
        /// </summary>
        private DropdownList GetSpecialFeaturesLayout()
        {
            var specialFeaturesSubmenuStackLayout = SharedUI.SharedControls.GetStackLayout();
            specialFeaturesSubmenuStackLayout.Spacing        = 1.0;
            specialFeaturesSubmenuStackLayout.BackgroundColor = SharedStyles.BackgroundGrayColor;

            var specialFeaturesDropdown = new DropdownList(new DropDownTemplate("Special features"), specialFeaturesSubmenuStackLayout);

            // The explicit source makes this binding read SpecialFeaturesEnabled from
            // SpecialFeaturesContext instead of the page's BindingContext; the path is a plain
            // string, so a renamed property would leave visibility at its default without any
            // compile error.
            specialFeaturesDropdown.SetBinding(IsVisibleProperty, new Binding("SpecialFeaturesEnabled", source: ViewModel.SpecialFeaturesContext));

            return specialFeaturesDropdown;
        }
    }
}
