/*
 * Orders map locations by UpdatedAt, oldest first by default or newest first when constructed with
 * descending true, by swapping the compared operands.
 */
using System;
using System.Collections.Generic;

namespace SharedCore.Maps
{
    public class MapLocationSorter : IComparer<IMapLocation>
    {
        private readonly bool useDescendingSorting;

        public MapLocationSorter(bool descending = false)
        {
            useDescendingSorting = descending;
        }

        public int Compare(IMapLocation x, IMapLocation y)
        {
            if (useDescendingSorting)
                return y.UpdatedAt.CompareTo(x.UpdatedAt);

            return x.UpdatedAt.CompareTo(y.UpdatedAt);
        }
    }
}
