using SharedResources.Styles;
using Xamarin.Forms;

namespace SharedUI.DropDownLists;

/// <summary>
///     The dropdown template containing the <see cref="Icon"/> and <see cref="CountLabel"/> as two additional
///     elements
/// </summary>
public class DropDownTopWithIconAndListCountTemplate : AbstractDropDownTemplate
{
    /// <summary>
    ///     The template icon
    /// </summary>
    public Image Icon { get; private set; }

    /// <summary>
    ///     The dropdown title label
    /// </summary>
    public Label TextLabel { get; private set; }

    /// <summary>
    ///     The label contining the dropdown list's number of elements
    /// </summary>
    public Label CountLabel { get; private set; }

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="title">Title of the first text</param>
    public DropDownTopWithIconAndListCountTemplate(string title)
    {
        // Everything sits in one stack in column 0, so there is one child before AddStatusIcon.
        ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(value: 5, GridUnitType.Star)});

        var horizontalStackLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            BackgroundColor = Color.Transparent,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = 8
        };


        // Icon label
        Icon = SharedControls.LoadIconAsImage("\uE909", SharedStyles.PidgeonGray, 24);
        horizontalStackLayout.Children.Add(Icon);

        // Text label
        TextLabel = SharedControls.GetLabel(title, NamedSize.Medium);
        TextLabel.Margin = SharedStyles.GetThickness16(top: false, left: true, right: false, bottom: true);
        TextLabel.TextColor = SharedStyles.PrimaryTextColor;
        TextLabel.HorizontalOptions = LayoutOptions.Start;
        horizontalStackLayout.Children.Add(TextLabel);

        // Dot label
        horizontalStackLayout.Children.Add(SharedControls.GetLabel("∙", NamedSize.Medium));

        // Count label
        CountLabel = SharedControls.GetLabel(title, NamedSize.Medium);
        CountLabel.BackgroundColor = Color.Transparent;
        CountLabel.TextColor = SharedStyles.TomatoRed;
        CountLabel.FontAttributes = FontAttributes.Bold;
        CountLabel.HorizontalTextAlignment = TextAlignment.Center;
        CountLabel.HorizontalOptions = LayoutOptions.Center;
        horizontalStackLayout.Children.Add(CountLabel);

        // Added as one child so AddStatusIcon places the icons in column 1.
        Children.Add(horizontalStackLayout, 0, 0);

        // Child count is 1 at this point, so the status icons land in the column this call adds.
        AddStatusIcon();
    }

    /// <summary>
    /// Neither the leading icon nor the count changes on tap.
    /// </summary>
    protected override void OnTapped()
    {
        return;
    }
}
