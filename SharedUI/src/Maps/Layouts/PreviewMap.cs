/*
 * Shows a small, tappable map preview with a caption row and a focus pin; tapping the preview area
 * or the map opens a fullscreen map popup for the same view model. The map's target location is
 * bound to the view model's TargetPositions, while the update caption and the pin read UpdatedAt
 * and IsTargetSupported from the map itself. PushFullsizeMap uses the isShowingFullScreenMap flag
 * so only one popup is opened until the previous one has popped.
 */
using System.Threading.Tasks;
using SharedResources.Images;
using SharedResources.Styles;
using SharedUI.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SharedUI.Maps.Layouts;

/// <summary>
///     The preview of the tagret location; shows a map with the lastest known valid position. When tapped, it opens the fullsize version of the map.
/// </summary>
public class PreviewMap : Frame
{
    /// <summary>
    /// Kept so each fullscreen popup is built on the same view model as the preview.
    /// </summary>
    private readonly IMapViewModel mapViewModel;
    /// <summary>
    /// Set while a fullscreen popup is open; later taps are ignored until it is cleared.
    /// </summary>
    private bool isShowingFullScreenMap;

    /// <summary>
    ///     The (internal) map reference, showing the device and target position.
    /// </summary>
    private MapController Map { get; set; } = new MapController(isReadOnly: false, showDeviceMovement: true, isPreview: true);

    /// <summary>
    ///     Constructs a new preview of the target location.
    /// </summary>
    /// <param name="mapViewModel">The underlying map view model, whose TargetPositions property will be bound to the preview map.</param>
    public PreviewMap(IMapViewModel mapViewModel)
    {
        this.mapViewModel = mapViewModel;
        Map.TargetName = mapViewModel.TargetName;
        // This binding resolves against mapViewModel once it becomes the BindingContext on the
        // next line.
        Map.SetBinding(MapController.TargetLocationProperty, new Binding(path: "TargetPositions"));
        Map.BindingContext = mapViewModel;

        Padding = SharedStyles.GetThicknessNone();
        BorderColor = SharedStyles.SilverTsunami;

        // Two routes open the fullscreen map: taps on the stack layout and the map's own MapTapped
        // event.
        var tapRegognizer = new TapGestureRecognizer();
        tapRegognizer.Tapped += TapRegognizer_Tapped;
        Map.MapTapped += Map_MapClicked;

        var stackLayout = new StackLayout
        {
            Margin = SharedStyles.GetThicknessNone(),
            Padding = SharedStyles.GetThicknessNone(),
            Spacing = 0,
            BackgroundColor = SharedStyles.SnowWhite,
            GestureRecognizers = {tapRegognizer}
        };


        // Column 0 takes the remaining width for the two caption rows; column 1 sizes to the focus
        // pin, which spans both auto-height rows.
        var grid = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 0,
            Padding = 16,
            BackgroundColor = Color.Transparent,

            ColumnDefinitions =
            {
                new ColumnDefinition {Width = new GridLength(value: 1, GridUnitType.Star)},
                new ColumnDefinition {Width = new GridLength(value: 0, GridUnitType.Auto)}
            },
            RowDefinitions =
            {
                new RowDefinition {Height = new GridLength(value: 0, GridUnitType.Auto)},
                new RowDefinition {Height = new GridLength(value: 0, GridUnitType.Auto)}
            }
        };


        var imageLayout = new StackLayout
        {
            Spacing = 0,
            Orientation = StackOrientation.Horizontal,
            BackgroundColor = Color.Transparent,

            Children =
            {
                new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Source = SharedControls.LoadIconAsSource("\uE956", SharedStyles.PidgeonGray, 16)
                },

                new Label
                {
                    TextColor = SharedStyles.PrimaryTextColor,
                    Text = SharedResources.Resources.SharedResource.TextOpenBiggerMan
                }
            }
        };

        var labelTargetInfo = new Label
        {
            TextColor = SharedStyles.PrimaryTextColor,
            FontAttributes = FontAttributes.Bold,
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = SharedStyles.GetFontSize(NamedSize.Medium, typeof(Label))
        };

        // Bound to the map, not the view model: UpdatedAt is formatted into the localized caption
        // text.
        labelTargetInfo.SetBinding(Label.TextProperty, new Binding(path: "UpdatedAt", stringFormat: SharedResources.Resources.SharedResource.TextLatestPositionUpdateSince));
        labelTargetInfo.SetBinding(VisualElement.IsVisibleProperty, new Binding(path: "IsTargetSupported"));
        labelTargetInfo.BindingContext = Map;


        grid.Children.Add(imageLayout, 0, 0);
        grid.Children.Add(labelTargetInfo, 0, 1);


        var focusImageRecognizer = new TapGestureRecognizer();
        focusImageRecognizer.Tapped += FocusImageEvent_Tapped;

        var focusImage = new Image
        {
            HorizontalOptions = LayoutOptions.Center,
            Margin = SharedStyles.GetThickness16(top: true, left: false, right: false, bottom: false),

            Source = SharedControls.LoadImageSource(SharedImages.DefaultMapIconPin),
            GestureRecognizers = { focusImageRecognizer }
        };

        focusImage.SetBinding(VisualElement.IsVisibleProperty, new Binding(path: "IsTargetSupported"));
        // Like the caption, the pin hides when the map reports IsTargetSupported as false.
        focusImage.BindingContext = Map;

        grid.AddChild(focusImage, row: 0, column: 1, rowspan: 2);

        // The map comes first, so the caption grid sits below it in the vertical stack.
        stackLayout.Children.Add(Map);
        stackLayout.Children.Add(grid);
        Content = stackLayout;
    }

    private void FocusImageEvent_Tapped(object sender, System.EventArgs e)
    {
        Map.FocusOnTarget();
    }

    private async void Map_MapClicked(object sender, MapClickedEventArgs e)
    {
        await PushFullsizeMap();
    }

    private async void TapRegognizer_Tapped(object sender, System.EventArgs e)
    {
        await PushFullsizeMap();
    }

    private async Task PushFullsizeMap()
    {
        if (isShowingFullScreenMap)
        {
            return;
        }

        // Set before the first await, so a second tap arriving while the popup is still loading
        // returns at the guard.
        isShowingFullScreenMap = true;

        var fullscreenMap = new FullscreenMap(mapViewModel);
        await fullscreenMap.InitializePage();
        await SharedAppUI.Current.NavigationService.PushPopupAsync(fullscreenMap, true);

        // Waiting on the pop signal runs on a thread-pool thread, so the flag is reset only after
        // the popup closes, without blocking the UI thread.
        await Task.Run(() => fullscreenMap.WaitForPageToPop.WaitOne());

        isShowingFullScreenMap = false;
    }
}
