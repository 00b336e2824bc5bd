/*
 * Mirrors every item of another concurrent observable list that passes SubsetFilter, applying each
 * add and remove from the full list's CollectionChanged event as it arrives. Changing the filter
 * rebuilds the whole subset. The handler and the rebuild share one lock, so they never overlap.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SharedCore.Model
{
	public class ConcurrentObservableSubsetList<T> : ConcurrentObservableList<T> where T : class
    {
        private readonly ConcurrentObservableList<T> fullList;

        private readonly object collectionChangedLock = new object();

        /// <summary>
        /// Use property to assure thread safety
        /// </summary>
        private Func<T, bool> subsetFilter = obj => true;

        public ConcurrentObservableSubsetList(ConcurrentObservableList<T> fullList, Func<T, bool> subsetFilter)
        {
            this.fullList = fullList;
            Comparer = fullList.Comparer;
            // Setting the filter through the property fills the subset before the handler starts
            // listening for changes.
            SubsetFilter = subsetFilter;
            fullList.CollectionChanged += FullList_CollectionChanged;
        }

        public ConcurrentObservableSubsetList(ConcurrentObservableList<T> fullList)
        {
            this.fullList = fullList;
            Comparer = fullList.Comparer;
            SubsetFilter = obj => true;
            fullList.CollectionChanged += FullList_CollectionChanged;
        }

        public Func<T, bool> SubsetFilter
        {
            get => subsetFilter;
            set
            {
                subsetFilter = value;
                lock (collectionChangedLock)
                    ReloadSubsetList();
            }
        }

        private void FullList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (collectionChangedLock)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        // A reset only empties the subset and does not refill it from the full
                        // list.
                        Clear();
                        break;
                    case NotifyCollectionChangedAction.Add:
                        var itemList = new List<T>();
                        // New items are checked against the current filter and added in one batch,
                        // and AddRange is skipped when none match.
                        foreach (var item in e.NewItems)
                            if (item is T obj && subsetFilter(obj))
                                itemList.Add(obj);

                        if (itemList.Any())
                            AddRange(itemList);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var item in e.OldItems)
                            if (item is T obj && subsetFilter(obj))
                                Remove(obj);
                        break;
                    default:
                        // Replace, Move and any other action rebuild the subset.
                        ReloadSubsetList();
                        break;
                }
            }
        }

        private void ReloadSubsetList()
        {
            if (Any())
                Clear();

            // Refills the subset in the full list's enumeration order.
            AddRange(fullList.Where(x => subsetFilter(x)));
        }
    }
}
