/*
 * Builds a collapsible section: a header template stacked above a hidden panel that holds a
 * separator line and the caller's content view. The header's OnClick, or a direct TapObject call,
 * runs HeaderView_OnClick, which flips isExpanded and the panel's visibility between awaited
 * Before and After events. The list keeps its own expanded flag, separate from the header's
 * IsToggled.
 */
using System.Threading.Tasks;
using SharedResources.Styles;
using SharedUI.Interfaces;
using Xamarin.Forms;

namespace SharedUI.DropDownLists;

public class DropdownList : Grid, ITappable
{
    /// <summary>
    /// Tracks the panel state and starts false, matching the panel being hidden when the
    /// constructor finishes.
    /// </summary>
    private bool isExpanded;
    private readonly StackLayout expandableView;

    /// <summary>
    ///     Constructor of the <see cref="DropdownList"/>
    /// </summary>
    /// <param name="header">Header template</param>
    /// <param name="expandedView">Expanded view for all the expandable view</param>
    /// <param name="useIndentation">Whether to indent the dropdown list's expanded view</param>
    public DropdownList(AbstractDropDownTemplate header, View expandedView, bool useIndentation = true)
    {
        expandableView = new StackLayout
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0,

            BackgroundColor = SharedStyles.PidgeonGray
        };

        // With indentation the expanded content sits 8 units right of the header; otherwise it
        // lines up flush.
        if (useIndentation)
        {
            expandableView.Padding = new Thickness(left: 8, top: 0, right: 0, bottom: 0);
        }
        else
        {
            expandableView.Padding = new Thickness(left: 0, top: 0, right: 0, bottom: 0);
        }

        expandableView.Children.Add(SharedControls.GetLineHorizontal());
        expandableView.Children.Add(expandedView);

        expandableView.IsVisible = false;

        var dropDownTemplate = header;
        // Subscribing here is also what lets the header react to taps, because its tap handler
        // returns early while OnClick has no subscriber.
        dropDownTemplate.OnClick += HeaderView_OnClick;

        // Measuring with unbounded constraints gives the header's natural size, and its requested
        // height becomes the minimum so the header keeps that height inside the stack.
        var mesureDropDownTemplate = dropDownTemplate.Measure(widthConstraint: double.PositiveInfinity, heightConstraint: double.PositiveInfinity);
        dropDownTemplate.MinimumHeightRequest = mesureDropDownTemplate.Request.Height;

        var layout = SharedControls.GetStackLayout();
        layout.Children.Add(dropDownTemplate);
        layout.Children.Add(expandableView);

        Children.Add(layout);
    }

    /// <summary>
    ///     Expands or collapses the <see cref="DropdownList"/> when its header is tapped
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">EventArgs</param>
    public async void HeaderView_OnClick(object sender, System.EventArgs e)
    {
        if (!isExpanded)
        {
            if (BeforeExpanding != null)
            {
                // Awaited, so a handler finishes its work before the panel becomes visible.
                await BeforeExpanding.Invoke(this, System.EventArgs.Empty);
            }

            expandableView.IsVisible = true;
            isExpanded = true;

            if (AfterExpanding != null)
            {
                await AfterExpanding.Invoke(this, System.EventArgs.Empty);
            }
        }
        else
        {
            if (BeforeCollapsing != null)
            {
                await BeforeCollapsing.Invoke(this, System.EventArgs.Empty);
            }

            expandableView.IsVisible = false;
            isExpanded = false;

            if (AfterCollapsing != null)
            {
                await AfterCollapsing.Invoke(this, System.EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Runs the same expand or collapse path as a header tap, passing the list itself as sender.
    /// </summary>
    public void TapObject()
    {
        HeaderView_OnClick(this, System.EventArgs.Empty);
    }

    public delegate Task AsyncEventHandler(object sender, System.EventArgs e);

    public event AsyncEventHandler BeforeExpanding;
    public event AsyncEventHandler AfterExpanding;

    public event AsyncEventHandler BeforeCollapsing;
    public event AsyncEventHandler AfterCollapsing;
}
