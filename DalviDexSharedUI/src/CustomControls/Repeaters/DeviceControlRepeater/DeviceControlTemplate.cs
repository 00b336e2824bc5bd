/*
 * Builds a vertical stack for one device row and exposes every part as a get-only property, so
 * other code can set texts, images and visibility on them. All parts are created once in the
 * constructor and added in a fixed order: header, description, three notice rows, a separator
 * line, then two two-column button grids. This class sets no bindings. Its buttons raise Clicked
 * with null action data because they are built with the four-argument constructor.
 */
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls.Repeaters.DeviceControlRepeater
{
    /// <summary>
    /// The view of one device row: header and description, battery, wake-up and lift-handle
    /// notices, then the unlock/lock buttons and the arrival/departure buttons, each pair in a
    /// grid that is a direct child of this template. DeviceControlCell binds it to the item.
    /// </summary>
    public class DeviceControlTemplate : StackLayout
    {
        public DeviceControlTemplate()
        {
            Orientation = StackOrientation.Vertical;
            Spacing = 0;
            Padding = SharedStyles.GetThickness08();
            BackgroundColor = SharedStyles.BackgroundColor;

            HeaderLabel = SharedControls.GetLabel(string.Empty, NamedSize.Medium);
            DescriptionLabel = SharedControls.GetLabel(string.Empty, NamedSize.Small, 0, SharedStyles.SecondaryTextColor);

            // The battery and wake-up rows each pair a 24-unit image with a small label. Their
            // image source and text start empty and are left for other code to fill.
            BatteryStatusImage = new Image { HeightRequest = 24, WidthRequest = 24 };
            BatteryStatusLabel = SharedControls.GetLabel(string.Empty, NamedSize.Small);
            BatteryStatusLayout = GetNoticeLayout(BatteryStatusImage, BatteryStatusLabel);

            WakeUpImage = new Image { HeightRequest = 24, WidthRequest = 24 };
            WakeUpLabel = SharedControls.GetLabel(string.Empty, NamedSize.Small);
            WakeUpLayout = GetNoticeLayout(WakeUpImage, WakeUpLabel);

            // This notice row has an icon only, because GetNoticeLayout skips a null label.
            LiftHandleBeforeLockingLayout = GetNoticeLayout(SharedControls.LoadIconAsImage("\ue97e"), null);

            HeaderLine = SharedControls.GetLineHorizontal();

            // Both texts are empty, so the button's labels stay hidden for good. The button does
            // not expose those labels, and their visibility is set only at construction.
            UnlockButton = new RenritoImageButton(string.Empty, string.Empty, SharedStyles.PrimaryTextColor, SharedControls.LoadIconAsSource("\ue937", SharedStyles.RenritoBlue));
            LockButton = new RenritoImageButton(string.Empty, string.Empty, SharedStyles.PrimaryTextColor, SharedControls.LoadIconAsSource("\ue905", SharedStyles.RenritoBlue));
            LayoutClientLockButtons = SharedControls.GetGrid();
            // Columns 0 and 1 of row 0 place the two buttons side by side.
            LayoutClientLockButtons.Children.Add(UnlockButton, 0, 0);
            LayoutClientLockButtons.Children.Add(LockButton, 1, 0);

            // The arrival and departure buttons carry fixed resource texts, and their secondary
            // labels stay hidden.
            ArrivalButton = new RenritoImageButton(SharedResource.TextClientArriveOp, string.Empty, SharedStyles.PrimaryTextColor, SharedControls.LoadIconAsSource("\ue92d", SharedStyles.RenritoBlue));
            DepartureButton = new RenritoImageButton(SharedResource.TextClientLeaveOp, string.Empty, SharedStyles.PrimaryTextColor, SharedControls.LoadIconAsSource("\ue92e", SharedStyles.RenritoBlue));
            RegisterButtonsLayout = SharedControls.GetGrid();
            RegisterButtonsLayout.Children.Add(ArrivalButton, 0, 0);
            RegisterButtonsLayout.Children.Add(DepartureButton, 1, 0);

            // The add order is the display order, so moving one of these lines moves that part on
            // screen.
            Children.Add(HeaderLabel);
            Children.Add(DescriptionLabel);
            Children.Add(BatteryStatusLayout);
            Children.Add(WakeUpLayout);
            Children.Add(LiftHandleBeforeLockingLayout);
            Children.Add(HeaderLine);
            Children.Add(LayoutClientLockButtons);
            Children.Add(RegisterButtonsLayout);
        }

        public Label HeaderLabel { get; }
        public Label DescriptionLabel { get; }
        public BoxView HeaderLine { get; }

        public StackLayout BatteryStatusLayout { get; }
        public Image BatteryStatusImage { get; }
        public Label BatteryStatusLabel { get; }

        public StackLayout WakeUpLayout { get; }
        public Label WakeUpLabel { get; }
        public Image WakeUpImage { get; }

        public StackLayout LiftHandleBeforeLockingLayout { get; }

        public Grid LayoutClientLockButtons { get; }
        public RenritoImageButton UnlockButton { get; }
        public RenritoImageButton LockButton { get; }

        public Grid RegisterButtonsLayout { get; }
        public RenritoImageButton ArrivalButton { get; }
        public RenritoImageButton DepartureButton { get; }

        /// <summary>
        /// Returns a horizontal row with the image and, when one is given, the label, 8 units
        /// apart.
        /// </summary>
        private static StackLayout GetNoticeLayout(Image image, Label label)
        {
            var layout = SharedControls.GetStackLayout();
            layout.Orientation = StackOrientation.Horizontal;
            layout.Spacing = 8;
            layout.Children.Add(image);
            // A null label is skipped rather than added, so icon-only notices can use the same
            // helper.
            if (label != null)
            {
                layout.Children.Add(label);
            }

            return layout;
        }
    }
}
