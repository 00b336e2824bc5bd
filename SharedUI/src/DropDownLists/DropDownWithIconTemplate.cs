using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.DropDownLists;

/// <summary>
///     The dropdown template containing the <see cref="TextLabel"/> and the Collapsed and Expanded Icons, plus the
///     two additional
///     elements
/// </summary>
public class DropDownWithIconTemplate : AbstractDropDownTemplate
{
    /// <summary>
    ///     The Dropdown list text label
    /// </summary>
    internal Label TextLabel { get; private set; }

    /// <summary>
    ///     The template icon in its collapsed form
    /// </summary>
    internal Image IconCollapsed { get; private set; }

    /// <summary>
    ///     The template icon in its expanded form
    /// </summary>
    internal Image IconExpanded { get; private set; }

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="title">Title of the first text</param>
    /// <param name="iconCollapsed"><see cref="IconCollapsed"/></param>
    /// <param name="iconExpanded"><see cref="IconExpanded"/></param>
    public DropDownWithIconTemplate(string title, ImageSource iconCollapsed, ImageSource iconExpanded)
    {
        // Column 0 holds the leading icon, column 1 the title, and AddStatusIcon adds the third
        // column.
        ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(value: 1, GridUnitType.Auto)});
        ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(value: 5, GridUnitType.Star)});

        // Icon label
        IconCollapsed = SharedControls.LoadIconAsImage(iconCollapsed);
        IconCollapsed.HorizontalOptions = LayoutOptions.Center;
        IconCollapsed.VerticalOptions = LayoutOptions.Center;
        IconCollapsed.WidthRequest = 24;

        IconExpanded = SharedControls.LoadIconAsImage(iconExpanded);
        IconExpanded.HorizontalOptions = LayoutOptions.Center;
        IconExpanded.VerticalOptions = LayoutOptions.Center;
        IconExpanded.WidthRequest = 24;
        // Starts hidden to match the collapsed state; OnTapped swaps the two.
        IconExpanded.IsVisible = false;


        // Text label
        TextLabel = SharedControls.GetLabel(title, NamedSize.Medium);
        TextLabel.Margin = SharedStyles.GetThickness16(top: false, left: true, right: false, bottom: true);
        TextLabel.HorizontalTextAlignment = TextAlignment.Start;
        TextLabel.HorizontalOptions = LayoutOptions.Start;
        Children.Add(TextLabel, 1, 0);

        // Three children exist before AddStatusIcon, so it places the status icons in column 3,
        // not column 2, and an extra implicit column appears.
        Children.Add(IconCollapsed, 0, 0);
        Children.Add(IconExpanded, 0, 0);

        AddStatusIcon();
    }

    protected override void OnTapped()
    {
        // Toggled rather than set, so this relies on the two icons starting with opposite
        // visibility.
        IconCollapsed.IsVisible = !IconCollapsed.IsVisible;
        IconExpanded.IsVisible = !IconExpanded.IsVisible;
    }
}
