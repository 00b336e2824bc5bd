/*
 * Keeps a paged, filtered view of another concurrent observable list. It starts with the first
 * LoadInAmount items that pass SubsetFilter and grows by LoadInAmount each time LoadMoreCommand
 * runs. Changes to the full list are mirrored through its CollectionChanged handler, and setting
 * the filter rebuilds the view. The handler, the filter reload and LoadMore all take the same
 * lock, so paging and mirroring never interleave.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SharedCore.Model
{
    public class ConcurrentObservableOnDemandSubsetList<T> : ConcurrentObservableList<T>
        where T : class
    {
        private readonly ConcurrentObservableList<T> fullList;

        private readonly object collectionChangedLock = new object();

        /// <summary>
        /// Page size used for the first load, for each filter reload and for each LoadMore step.
        /// </summary>
        public int LoadInAmount { get; set; } = 10;

        /// <summary>
        /// Load in could potentially cause the list to contain more than the "full list" when not all items in the full list target the filter and 10 > #UnmatchedFilterInFullList, so we will filter these out in this situation
        /// </summary>
        private Func<T, bool> subsetFilter = obj => true;

        public ConcurrentObservableOnDemandSubsetList(ConcurrentObservableList<T> fullList, Func<T, bool> subsetFilter)
        {
            this.fullList = fullList;
            Comparer = fullList.Comparer;

            LoadMoreCommand = new Command(LoadMore);
            // Setting the filter through the property loads the first page before the change
            // handler is attached.
            SubsetFilter = subsetFilter;
            fullList.CollectionChanged += FullList_CollectionChanged;
        }

        public ConcurrentObservableOnDemandSubsetList(ConcurrentObservableList<T> fullList)
        {
            this.fullList = fullList;
            Comparer = fullList.Comparer;

            LoadMoreCommand = new Command(LoadMore);
            // Passes the field's accept-all default through the property so that the first page is
            // loaded.
            SubsetFilter = subsetFilter;
            fullList.CollectionChanged += FullList_CollectionChanged;
        }

        public int CurrentAmountLoaded => Count;

        /// <summary>
        /// Counts the matching items in the full list on every read, so each access walks the whole
        /// list.
        /// </summary>
        public int TotalAmountLoadable => fullList.Count(SubsetFilter);

        public ICommand LoadMoreCommand { get; }

        /// <summary>
        /// Use property to assure thread safety
        /// </summary>
        public Func<T, bool> SubsetFilter
        {
            get => subsetFilter;
            set
            {
                subsetFilter = value;
                lock (collectionChangedLock)
                    ReloadOnDemandSubsetList();
            }
        }

        private void FullList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (collectionChangedLock)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        // A reset of the full list empties the view without loading a new first
                        // page.
                        Clear();
                        break;
                    case NotifyCollectionChangedAction.Add:
                        var itemList = new List<T>();
                        foreach (var item in e.NewItems)
                            itemList.Add((T)item);

                        // A new item is kept only if it passes the filter and its index in the
                        // filtered full list falls inside the loaded window or the first page. For
                        // example, with 10 items loaded and a page size of 10, an item that lands
                        // at filtered index 12 is not added until LoadMore reaches it.
                        AddRange(itemList.FindAll(o =>
                        {
                            if (o is T obj && subsetFilter(obj))
                                return fullList.Where(SubsetFilter).ToList().IndexOf(obj) < CurrentAmountLoaded || fullList.Where(
                                        SubsetFilter)
                                    .ToList().IndexOf(obj) < LoadInAmount;
                            return false;
                        }));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var item in e.OldItems)
                            Remove((T)item);
                        break;
                    default:
                        // Replace, Move and any other action rebuild the view from scratch.
                        ReloadOnDemandSubsetList();
                        break;
                }
            }
        }

        private void ReloadOnDemandSubsetList()
        {
            if (Any())
                Clear();

            // Loads the smaller of the page size and the number of matching items, for example 3
            // when only 3 items match.
            var amountToLoad = LoadInAmount <= TotalAmountLoadable ? LoadInAmount : TotalAmountLoadable;

            AddRange(fullList.Where(SubsetFilter).ToList().GetRange(0, amountToLoad));
        }
        
        private void LoadMore()
        {
            lock (collectionChangedLock)
            {
                // Treats the loaded items as the first CurrentAmountLoaded entries of the filtered
                // full list, so the next page starts at that index. For example, with 10 of 25
                // loaded and a page size of 10, this call loads entries 10 to 19 and the following
                // call loads the remaining 5.
                var amountAddable = TotalAmountLoadable - CurrentAmountLoaded;

                if (amountAddable > 0 && LoadInAmount > 0)
                {
                    var amountToLoad = LoadInAmount <= amountAddable ? LoadInAmount : amountAddable;

                    AddRange(fullList.Where(SubsetFilter).ToList().GetRange(CurrentAmountLoaded, amountToLoad));
                }
            }
        }
    }
}
