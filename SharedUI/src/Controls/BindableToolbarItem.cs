using Xamarin.Forms;

namespace SharedUI.Controls
{
    /// <summary>
    /// Toolbar item with a bindable IsVisible: it adds itself to the toolbar of its parent page
    /// when it turns visible and removes itself when it turns hidden. The page is remembered, as
    /// leaving the toolbar clears Parent.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), true, propertyChanged: OnIsVisibleChanged);

        private Page page;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Page parentPage)
            {
                page = parentPage;
                UpdateToolbar();
            }
        }

        private static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((BindableToolbarItem)bindable).UpdateToolbar();
        }

        private void UpdateToolbar()
        {
            if (page == null)
            {
                return;
            }

            if (IsVisible && !page.ToolbarItems.Contains(this))
            {
                page.ToolbarItems.Add(this);
            }
            else if (!IsVisible && page.ToolbarItems.Contains(this))
            {
                page.ToolbarItems.Remove(this);
            }
        }
    }
}
