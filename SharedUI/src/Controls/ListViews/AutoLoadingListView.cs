using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace SharedUI.Controls.ListViews
{
    /// <summary>
    /// List of TItem shown with TCell rows that runs LoadMoreCommand when its last row appears,
    /// unless a load is already running (IsRefreshing). The caller loads PageSize items per run.
    /// </summary>
    public class AutoLoadingListView<TCell, TItem> : ListView where TCell : Cell
    {
        public AutoLoadingListView(int pageSize = 50) : base(ListViewCachingStrategy.RecycleElement)
        {
            PageSize = pageSize;
            ItemTemplate = new DataTemplate(typeof(TCell));
            HasUnevenRows = true;
            ItemAppearing += AutoLoadingListView_ItemAppearing;
        }

        public int PageSize { get; }

        public ICommand LoadMoreCommand { get; set; }

        private void AutoLoadingListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (IsRefreshing || LoadMoreCommand == null || !(e.Item is TItem) || !(ItemsSource is IList items))
            {
                return;
            }

            // Only the last row asks for more.
            if (items.Count > 0 && Equals(items[items.Count - 1], e.Item) && LoadMoreCommand.CanExecute(null))
            {
                LoadMoreCommand.Execute(null);
            }
        }
    }
}
