using System.Threading.Tasks;
using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.DropDownLists;

/// <summary>
///     Abstract class for all dropdown template
/// </summary>
public abstract class AbstractDropDownTemplate : Grid
{
    /// <summary>
    /// Protected so subclasses can reach the recognizer that drives toggling.
    /// </summary>
    protected Xamarin.Forms.TapGestureRecognizer tapRecognizer;
    /// <summary>
    /// Never assigned, so it stays 0 and the tap color lasts only for a zero-length delay.
    /// </summary>
    private readonly int secondaryColorTimer;

    /// <summary>
    ///     Constructor
    /// </summary>
    protected AbstractDropDownTemplate()
    {
        // Gives the header a usable tap target even when its content is small.
        MinimumHeightRequest = 48;
        NormalColor = SharedStyles.BackgroundColor;
        TappingColor = SharedStyles.BlueMonday;
        ColumnSpacing = 16;
        RowSpacing = 0;
        IsToggled = false;
        Padding = SharedStyles.GetThickness16(top: true, left: false, right: true, bottom: false);
        BackgroundColor = NormalColor;

        RowDefinitions = new RowDefinitionCollection
        {
            new RowDefinition {Height = new GridLength(value: 1, GridUnitType.Star)}
        };

        tapRecognizer = new TapGestureRecognizer();
        tapRecognizer.Tapped += TapRecognizer_Tapped;

        GestureRecognizers.Add(tapRecognizer);
    }

    /// <summary>
    ///     Collapsed status icon
    /// </summary>
    internal Image CollapsedStatusIcon { get; private set; } = new Image();

    /// <summary>
    ///     Expanded status icon
    /// </summary>
    internal Image ExpandedStatusIcon { get; private set; } = new Image();

    /// <summary>
    ///     Normal BackGround Color
    /// </summary>
    private Color NormalColor { get; set; }

    /// <summary>
    ///     Tapping BackGround Color
    /// </summary>
    private Color TappingColor { get; set; }

    public event System.EventHandler OnClick;

    /// <summary>
    ///     Fired when the user tap the dropdown list
    /// </summary>
    protected abstract void OnTapped();

    /// <summary>
    ///     Check if the dropdown is expanded or not
    /// </summary>
    /// <returns>true if expanded, false otherwise</returns>
    public bool IsToggled { get; protected set; }

    /// <summary>
    ///     Add the expansion status icons to the dropdown template
    /// </summary>
    protected void AddStatusIcon()
    {
        // Appends one auto-width column. Subclasses must add their own columns and children before
        // calling this, so the icons go to the last column.
        ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(value: 1, GridUnitType.Auto)});

        CollapsedStatusIcon = SharedControls.LoadIconAsImage("\uE915", SharedStyles.PidgeonGray, 24);
        CollapsedStatusIcon.HorizontalOptions = LayoutOptions.End;
        CollapsedStatusIcon.VerticalOptions = LayoutOptions.Center;

        ExpandedStatusIcon = SharedControls.LoadIconAsImage("\uE916", SharedStyles.PidgeonGray, 24);
        ExpandedStatusIcon.HorizontalOptions = LayoutOptions.End;
        ExpandedStatusIcon.VerticalOptions = LayoutOptions.Center;
        ExpandedStatusIcon.IsVisible = false;

        // Uses the child count as the column index. This is correct only when each existing child
        // takes one column of its own; with two children in one cell the icons would skip a
        // column.
        var lastEntryIndex = Children.Count;
        Children.Add(CollapsedStatusIcon, lastEntryIndex, 0);
        // Both icons share one cell; only one is visible at a time, toggled on tap.
        Children.Add(ExpandedStatusIcon, lastEntryIndex, 0);
    }

    /// <summary>
    ///     The event to trigger when the user tap the dropdown list to expand the items' list
    /// </summary>
    /// <param name="sender">the template itself</param>
    /// <param name="e">unused event args</param>
    private async void TapRecognizer_Tapped(object sender, System.EventArgs e)
    {
        // With no OnClick subscriber the tap is ignored completely, so no toggling and no icon
        // swap happen.
        if (OnClick == null)
        {
            return;
        }

        // Runs before IsToggled flips, so subclasses see the state from before the tap.
        OnTapped();

        IsToggled = !IsToggled;
        // Visibility is toggled rather than set from IsToggled, so the icons stay in step only
        // while their starting states are opposite.
        CollapsedStatusIcon.IsVisible = !CollapsedStatusIcon.IsVisible;
        ExpandedStatusIcon.IsVisible = !ExpandedStatusIcon.IsVisible;

        BackgroundColor = TappingColor;

        OnClick.Invoke(sender, e);

        await Task.Delay(secondaryColorTimer);
        BackgroundColor = NormalColor;
    }
}
