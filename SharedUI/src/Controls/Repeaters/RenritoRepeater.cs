using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SharedUI.Controls.Repeaters
{
    /// <summary>
    /// Vertical stack with one row per item of ItemsSource. Each row is made by a new TCell: a
    /// ViewCell gives its View, a View is used itself. The item is the row's binding context, and
    /// the row is a direct child of the repeater, so cells can find the repeater as their view's
    /// Parent. Tapping a row raises ItemTapped with the item and its index.
    /// </summary>
    public class RenritoRepeater<TCell, TItem> : StackLayout where TCell : new()
    {
        private IEnumerable<TItem> itemsSource;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public RenritoRepeater(int itemSpacing)
        {
            Orientation = StackOrientation.Vertical;
            Spacing = itemSpacing;
        }

        /// <summary>
        /// Setting it rebuilds all rows; changes inside the collection afterwards are not followed.
        /// </summary>
        public IEnumerable<TItem> ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                CreateRows();
            }
        }

        private void CreateRows()
        {
            Children.Clear();
            if (itemsSource == null)
            {
                return;
            }

            var index = 0;
            foreach (var item in itemsSource)
            {
                Children.Add(CreateRow(item, index++));
            }
        }

        private View CreateRow(TItem item, int index)
        {
            object cell = new TCell();
            View row;
            if (cell is ViewCell viewCell)
            {
                viewCell.BindingContext = item;
                row = viewCell.View;
            }
            else
            {
                row = (View)cell;
            }
            row.BindingContext = item;

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += (sender, e) => ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
            row.GestureRecognizers.Add(tapRecognizer);

            return row;
        }
    }
}
