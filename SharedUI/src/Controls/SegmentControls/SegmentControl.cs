/*
 * Presents a horizontal row of Button segments, one of which, chosen by the bindable
 * SelectedSegmentIndex, is styled as selected. Tapping a segment runs a shared command carrying
 * that segment's index, which sets the property. The property's change callback restyles the old
 * and new segments and awaits SelectedSegmentIndexChanged. Meanwhile the command reports that it
 * cannot execute, so further taps are not acted on. Changing any of the four color properties
 * restyles every segment.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedResources.AutomationIds;
using SharedUI.Interfaces;
using SharedResources.Styles;
using Xamarin.Forms;
using static Xamarin.Forms.Button;

namespace SharedUI.Controls.SegmentControls
{
    public class SegmentControl : ContentView, ITappable
    {
        #region Consts

        private const string DEBUG_TAG = nameof(SegmentControl);

        #endregion

        #region Private Members

        /// <summary>
        /// Holds the segment buttons in order; a button's position in Children is its segment
        /// index.
        /// </summary>
        private readonly StackLayout layout;

        private readonly Command clickedCommand;
        /// <summary>
        /// True while a selection change is processed, including while the event handler is
        /// awaited; the command's CanExecute returns its negation.
        /// </summary>
        private bool isChangingIndex;

        #endregion

        #region Events

        #region AsyncEventHandler

        public delegate Task AsyncEventHandler(object sender, int index);

        #endregion

        public event AsyncEventHandler SelectedSegmentIndexChanged;
        #endregion

        #region Bindable Properties

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedSegmentIndex), typeof(int), typeof(SegmentControl), 0, BindingMode.TwoWay, propertyChanged: SelectedIndexChanged);

        /// <summary>
        /// These BackgroundColor members hide the ones inherited from VisualElement. Set through a
        /// SegmentControl reference, they color unselected segments, not the control's own
        /// background.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(SegmentControl), SharedStyles.BackgroundColor, BindingMode.OneWay, propertyChanged: SomeColorPropertyChanged);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SegmentControl), SharedStyles.PrimaryTextColor, BindingMode.OneWay, propertyChanged: SomeColorPropertyChanged);

        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(SegmentControl), SharedStyles.RenritoBlue, BindingMode.OneWay, propertyChanged: SomeColorPropertyChanged);

        public static readonly BindableProperty SelectedTextColorProperty =
            BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentControl), SharedStyles.PrimaryTextColorLight, BindingMode.OneWay, propertyChanged: SomeColorPropertyChanged);

        #endregion

        #region Properties

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        public Color SelectedTextColor
        {
            get { return (Color)GetValue(SelectedTextColorProperty); }
            set { SetValue(SelectedTextColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public int SelectedSegmentIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        #endregion

        #region Constructor

        public SegmentControl()
        {

            // Padding 1 and Spacing 1 let the layout's background show as thin lines around and
            // between segments. The color is read once here, while the property still holds its
            // default, and later color changes do not reach the layout.
            layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(1),
                Spacing = 1,
                BackgroundColor = SelectedBackgroundColor
            };

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(0,0);

            Content = layout;

            // The command parameter is the segment index. CanExecute is false while
            // isChangingIndex is set, and ChangeCanExecute must follow each change of that flag
            // for the buttons to update.
            clickedCommand = new Command(SetSelectedSegment, parameter => !isChangingIndex);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a segment
        /// </summary>
        /// <returns>The segment's index</returns>
        /// <param name="segmentText">Segment text</param>
        public int AddSegment(string segmentText = "", ImageSource icon = null, ButtonContentLayout.ImagePosition iconPosition = ButtonContentLayout.ImagePosition.Left)
        {
            // Children.Count read before the Add is the index the new button will get, e.g. with
            // two segments present the parameter and the return value are both 2. The text and
            // background colors set here are replaced right after the Add.
            var segment = new Button
            {
                AutomationId = string.Format(AutomationIds.Shared.SegmentControl.Segment, segmentText),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = SelectedBackgroundColor,
                CornerRadius = 0,
                BorderWidth = 0,
                Text = segmentText,
                TextColor = SelectedBackgroundColor,
                BackgroundColor = BackgroundColor,
                Command = clickedCommand,
                CommandParameter = layout.Children.Count,
            };

            if (icon != null)
            {
                segment.ImageSource = icon;
                segment.ContentLayout = new ButtonContentLayout(iconPosition, 8);
            }

            layout.Children.Add(segment);
            // A segment added at the already chosen index gets selected styling without raising
            // SelectedSegmentIndexChanged, e.g. setting the index to 2 and then adding three
            // segments styles the third as selected.
            SetSelectedState(layout.Children.Count - 1, layout.Children.Count - 1 == SelectedSegmentIndex);
            return layout.Children.Count - 1;

        }

        private void SetSelectedSegment(object o)
        {
            Logger.Info("TestSegment", "Starting attempt to change index...");
            // Reached only through the command, whose parameter is the int set in AddSegment or
            // passed by TapObject.
            var selectedIndex = (int)o;
            SelectedSegmentIndex = selectedIndex;
        }

        /// <summary>
        /// Styles one segment as selected or not, and recolors a FontImageSource icon to match its
        /// text; other image source kinds keep their colors. Indices past the last segment are
        /// ignored, and callers pass only non-negative ones.
        /// </summary>
        private void SetSelectedState(int indexer, bool isSelected, bool setBorderColor = false)
        {
            if (layout.Children.Count <= indexer)
            {
                return;
            }
            var currentSegment = (Button)layout.Children[indexer];
            if (isSelected)
            {
                currentSegment.BackgroundColor = SelectedBackgroundColor;
                currentSegment.TextColor = SelectedTextColor;
                if (currentSegment.ImageSource is FontImageSource imageSource)
                {
                    imageSource.Color = SelectedTextColor;
                }
            }
            else
            {
                currentSegment.BackgroundColor = BackgroundColor;
                currentSegment.TextColor = TextColor;
                if (currentSegment.ImageSource is FontImageSource imageSource)
                {
                    imageSource.Color = TextColor;
                }
            }

            if (setBorderColor)
            {
                currentSegment.BorderColor = SelectedBackgroundColor;
            }
        }

        #endregion

        #region Event XAML Handlers

        static void SelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Property-changed callbacks are synchronous, so the async work is handed to
            // TaskExtensions.ForgetOrThrow instead of being awaited here.
            SharedCore.Helpers.TaskExtensions.ForgetOrThrow(InternalSelectedIndexChanging(bindable, oldValue, newValue), nameof(SelectedIndexChanged));
        }

        static async Task InternalSelectedIndexChanging(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is SegmentControl segmentControl))
            {
                return;
            }

            if (segmentControl.layout == null || oldValue == newValue)
            {
                return;
            }

            Logger.Debug(DEBUG_TAG, $"SelectedIndex Changing From: {oldValue} To: {newValue}");
            // Disables the command before any await, so a tap arriving while handlers run is not
            // acted on until the flag is cleared at the end.
            segmentControl.isChangingIndex = true;
            segmentControl.clickedCommand.ChangeCanExecute();
            // Each side is styled only if its index lies within the current segments, so values
            // such as -1, or an index set before its segment exists, change nothing for that side.
            if (oldValue is int intOld && intOld >= 0 && intOld < segmentControl.layout.Children.Count)
            {
                segmentControl.SetSelectedState(intOld, false);
            }
            if (newValue is int intNew && intNew >= 0 && intNew < segmentControl.layout.Children.Count)
            {
                segmentControl.SetSelectedState(intNew, true);
                // Raised only for an in-range new index. Invoking a multicast delegate returns the
                // last handler's Task, so with several subscribers only the last one is awaited.
                if (segmentControl.SelectedSegmentIndexChanged != null)
                {
                    await segmentControl.SelectedSegmentIndexChanged.Invoke(segmentControl, intNew);
                }
            }

            segmentControl.isChangingIndex = false;
            segmentControl.clickedCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Restyles every segment with the current colors and, unlike a selection change, also
        /// resets each border color.
        /// </summary>
        static void SomeColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            Logger.Debug(DEBUG_TAG, $"SomeColor Changed From: {oldValue} To: {newValue}");
            if (bindable is SegmentControl segmentControl)
            {
                if (segmentControl.layout == null || oldValue == newValue)
                {
                    return;
                }

                for (int i = 0; i < segmentControl.layout.Children.Count; i++)
                {
                    segmentControl.SetSelectedState(i, i == segmentControl.SelectedSegmentIndex, true);
                }
            }
        }

        #endregion

        public void TapObject()
        {
            // Selects the next segment and wraps around, e.g. with three segments index 2 goes to
            // 0. Needs at least one segment: with none, the modulo by zero throws
            // DivideByZeroException.
            clickedCommand.Execute((SelectedSegmentIndex  + 1) % layout.Children.Count);
        }
    }
}
