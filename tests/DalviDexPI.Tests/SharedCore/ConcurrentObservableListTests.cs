/*
 * Checks that a ConcurrentObservableList built with a comparer keeps its items sorted on AddRange
 * and Add, reports each added item's sorted index in its Add event, and returns the count removed
 * by RemoveAll.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SharedCore.Model;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    public class ConcurrentObservableListTests
    {
        private class ByLength : IComparer<string>
        {
            /// <summary>
            /// Compares by length only, so strings of equal length count as equal.
            /// </summary>
            public int Compare(string x, string y) => x.Length.CompareTo(y.Length);
        }

        [Fact]
        public void ListWithComparerKeepsItemsInOrder()
        {
            var list = new ConcurrentObservableList<string>(new ByLength());
            var added = new List<(string, int)>();
            list.CollectionChanged += (s, e) =>
            {
                // Only Add events are recorded, with the first new item and the index it landed
                // at.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    added.Add(((string)e.NewItems[0], e.NewStartingIndex));
                }
            };

            list.AddRange(new[] { "ccc", "a", "bb", "dd", "eeee" });
            list.Add("f");

            // Equal-length items keep their insertion order: "bb" before "dd", and "f", added
            // later, after "a".
            Assert.Equal(new[] { "a", "f", "bb", "dd", "ccc", "eeee" }, list.ToList());
            // "f" ties with "a" on length and goes after it, so its Add event reports index 1.
            Assert.Equal(("f", 1), added.Last());
            // RemoveAll returns how many it removed: "bb" and "dd", so 2.
            Assert.Equal(2, list.RemoveAll(x => x.Length == 2));
            Assert.Equal(new[] { "a", "f", "ccc", "eeee" }, list.ToList());
        }
    }
}
