using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.DropDownLists;

/// <summary>
///     The basic dropdown template, containing the <see cref="TextLabel"/> and the Collapsed and Expanded Icons
/// </summary>
public class DropDownTemplate : AbstractDropDownTemplate
{
    /// <summary>
    ///     The Dropdown list text label
    /// </summary>
    internal Label TextLabel { get; private set; }

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="title">Title of the first text</param>
    public DropDownTemplate(string title)
    {
        // Column 0 holds the title; AddStatusIcon then appends the icon column as column 1.
        ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(value: 5, GridUnitType.Star)});

        // Text label
        TextLabel = SharedControls.GetLabel(title, NamedSize.Medium);
        TextLabel.Margin = SharedStyles.GetThickness16(top: false, left: true, right: false, bottom: true);
        TextLabel.TextColor = SharedStyles.PrimaryTextColor;
        TextLabel.HorizontalTextAlignment = TextAlignment.Start;
        TextLabel.HorizontalOptions = LayoutOptions.Start;
        Children.Add(TextLabel, 0, 0);

        // Must come after the title is added, because the icon column index is taken from the
        // child count.
        AddStatusIcon();
    }

    /// <summary>
    /// The base class already swaps the status icons, so there is nothing more to do on tap.
    /// </summary>
    protected override void OnTapped()
    {
        return;
    }
}
