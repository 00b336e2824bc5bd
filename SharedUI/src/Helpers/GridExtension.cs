/*
 * Adds a view to a grid at a given cell with optional spans: a negative row or column or a span
 * below one throws ArgumentOutOfRangeException, a null view throws ArgumentNullException, and the
 * attached row, column and span values are set before the view joins the grid's children.
 */
using System;
using Xamarin.Forms;

namespace SharedUI.Helpers;

public static class GridExtension
{
    public static void AddChild(this Grid grid, View view, int row, int column, int rowspan = 1, int columnspan = 1)
    {
        if (row < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(row));
        }

        if (column < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(column));
        }

        if (rowspan <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(rowspan));
        }

        if (columnspan <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(columnspan));
        }

        if (view == null)
        {
            throw new ArgumentNullException(nameof(view));
        }

        Grid.SetRow(view, row);
        Grid.SetRowSpan(view, rowspan);

        Grid.SetColumn(view, column);
        Grid.SetColumnSpan(view, columnspan);

        grid.Children.Add(view);
    }
}
