/*
 * A List<T> guarded by listLock that raises INotifyCollectionChanged events. Each mutating method
 * changes the list inside the lock, keeps the affected index and raises the event after leaving
 * the lock, so a handler may see a list that another thread has already changed again. Every Add
 * places its item through InsertLocked. AddRange and RemoveAll are loops of single Add and Remove
 * calls, so they raise one event per item and are not atomic as a whole.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SharedCore.Model
{
    /// <summary>
    /// A list that many threads may change at once and that reports every change. With a comparer
    /// it keeps its items sorted: an item goes after the items that compare equal to it. Reading
    /// or enumerating works on a snapshot, so the list may change while it is enumerated. Change
    /// events are raised after the change, outside the lock.
    /// </summary>
    public class ConcurrentObservableList<T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
        private readonly object listLock = new object();
        private readonly List<T> items;
        /// <summary>
        /// Stays 0 when no capacity was given, and then Capacity reports the inner list's growing
        /// capacity instead.
        /// </summary>
        private readonly int capacity;
        /// <summary>
        /// Null means items keep the order they were added in.
        /// </summary>
        private IComparer<T> comparer;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ConcurrentObservableList()
        {
            items = new List<T>();
        }

        /// <summary>
        /// Capacity is the number of items the owner means the list to hold; the list itself does
        /// not refuse more.
        /// </summary>
        public ConcurrentObservableList(int capacity)
        {
            items = new List<T>(capacity);
            this.capacity = capacity;
        }

        /// <summary>
        /// Chains to this() so that items exists before the comparer is set.
        /// </summary>
        public ConcurrentObservableList(IComparer<T> comparer) : this()
        {
            this.comparer = comparer;
        }

        public int Capacity
        {
            get
            {
                lock (listLock)
                {
                    // new ConcurrentObservableList<T>(10) reports 10 even after holding 20 items.
                    return capacity > 0 ? capacity : items.Capacity;
                }
            }
        }

        /// <summary>
        /// The name a list is shown under when lists are grouped.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Setting a comparer sorts the items already held and reports a reset.
        /// </summary>
        public IComparer<T> Comparer
        {
            get => comparer;
            set
            {
                lock (listLock)
                {
                    comparer = value;

                    // Returns inside the lock, so a null comparer or fewer than two items causes
                    // no sort and no Reset event; clearing the comparer keeps the current order.
                    if (comparer == null || items.Count < 2)
                    {
                        return;
                    }

                    // OrderBy is stable, so items that compare equal keep their relative order.
                    var sorted = items.OrderBy(x => x, comparer).ToList();
                    items.Clear();
                    items.AddRange(sorted);
                }

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public int Count
        {
            get
            {
                lock (listLock)
                {
                    return items.Count;
                }
            }
        }

        public T this[int index]
        {
            get
            {
                lock (listLock)
                {
                    return items[index];
                }
            }
        }

        public void Add(T item)
        {
            int index;

            lock (listLock)
            {
                index = InsertLocked(item);
            }

            // The event carries the index InsertLocked really used, which with a comparer can be
            // anywhere in the list.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void AddRange(IEnumerable<T> newItems)
        {
            // The input is copied first, so a source that changes during the loop is read only
            // once.
            foreach (var item in newItems.ToList())
            {
                Add(item);
            }
        }

        public bool Remove(T item)
        {
            int index;

            lock (listLock)
            {
                // Uses default equality and removes only the first equal item.
                index = items.IndexOf(item);

                if (index < 0)
                {
                    return false;
                }

                items.RemoveAt(index);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public void RemoveAt(int index)
        {
            T item;

            lock (listLock)
            {
                // An out-of-range index throws here, before anything changes, and no event is
                // raised.
                item = items[index];
                items.RemoveAt(index);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public int RemoveAll(Predicate<T> match)
        {
            var removed = 0;

            // FindAll copies the matches under the lock. An item another thread removed meanwhile
            // makes Remove return false and is not counted.
            foreach (var item in FindAll(match))
            {
                if (Remove(item))
                {
                    removed++;
                }
            }

            return removed;
        }

        public void Clear()
        {
            lock (listLock)
            {
                // A Reset event follows even when the list was already empty.
                items.Clear();
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Any()
        {
            return Count > 0;
        }

        public bool Contains(T item)
        {
            lock (listLock)
            {
                return items.Contains(item);
            }
        }

        public T Find(Predicate<T> match)
        {
            lock (listLock)
            {
                return items.Find(match);
            }
        }

        public bool Exists(Predicate<T> match)
        {
            lock (listLock)
            {
                return items.Exists(match);
            }
        }

        public int FindIndex(Predicate<T> match)
        {
            lock (listLock)
            {
                return items.FindIndex(match);
            }
        }

        public List<T> FindAll(Predicate<T> match)
        {
            lock (listLock)
            {
                return items.FindAll(match);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            T[] snapshot;

            lock (listLock)
            {
                // Later changes are not visible to this enumerator, and enumerating never holds
                // the lock.
                snapshot = items.ToArray();
            }

            return ((IEnumerable<T>)snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Runs on the thread that made the change.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Returns the index the item was put at.
        /// </summary>
        private int InsertLocked(T item)
        {
            if (comparer == null)
            {
                items.Add(item);
                return items.Count - 1;
            }

            var index = items.Count;

            // Walks back from the end while the previous item is greater. For [1,3,3,5] and a new
            // 3, it stops at index 3, giving [1,3,3,3,5], so the item lands after its equals.
            while (index > 0 && comparer.Compare(items[index - 1], item) > 0)
            {
                index--;
            }

            items.Insert(index, item);
            return index;
        }
    }
}
