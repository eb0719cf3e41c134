using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using LorroTix;
using LorroTix.Collections.Observables;
using LorroTix.Collections.Specialized;
using LorroTix.Collections.Weak;
using LorroTix.Filters;
using Xunit;

namespace Security.Tests.LorroTix
{
    public class CollectionsTests
    {
        [Fact]
        public void FilteredCollectionFollowsTextWildcardAndSeparatedWordsFiltersAsSourceChanges()
        {
            var source = new ObservableCollection<string> { "red car", "blue bike", "car red" };
            var view = new FilteredObservableCollection<string>(source);
            // Case-insensitive substring match.
            var text = new TextFilter { FilterText = "CAR" };
            view.ApplyFilter(text);
            Assert.Equal(new[] { "red car", "car red" }, view);

            // The view follows source changes without the filter being applied again.
            source.Add("racecar");
            Assert.Equal(new[] { "red car", "car red", "racecar" }, view);

            // Changing FilterText on the applied filter refilters at once. '?' stands for one
            // character, '*' for any run.
            text.FilterText = "b?ue*e";
            Assert.Equal(new[] { "blue bike" }, view);

            // The words must appear in the order given, so "car red" is left out. The double space
            // adds no empty word.
            view.ApplyFilter(new SeparatedWordsTextFilter { FilterText = "red  car" });
            source.Insert(0, "a red sports car");
            // The view keeps source order, so the inserted item comes first.
            Assert.Equal(new[] { "a red sports car", "red car" }, view);

            view.ClearFilter();
            Assert.Equal(5, view.Count);
        }

        [Fact]
        public void ListDictionaryKeepsInsertionOrderThroughInsertsAndRemovals()
        {
            // Removed keys leave no gap. A new key, whether set by indexer or added again, goes to
            // the end, while overwriting "a" keeps its place.
            var dictionary = new ListDictionary<string, int> { { "c", 3 }, { "a", 1 }, { "b", 2 } };
            dictionary.Remove("c");
            dictionary["d"] = 4;
            dictionary["a"] = 10;
            dictionary.Remove("b");
            dictionary.Add("b", 20);

            Assert.Equal(new[] { "a", "d", "b" }, dictionary.Keys);
            Assert.Equal(new[] { 10, 4, 20 }, dictionary.Values);
            Assert.Throws<ArgumentException>(() => dictionary.Add("d", 5));
        }

        [Fact]
        public void ListDictionaryRemovesOnlyMatchingPairsAndLetsALoopChangeItThenBreak()
        {
            ICollection<KeyValuePair<string, int>> pairs = new ListDictionary<string, int> { { "a", 1 }, { "b", 2 }, { "c", 3 } };
            // A pair is removed only when both key and value match.
            Assert.False(pairs.Remove(new KeyValuePair<string, int>("a", 9)));
            Assert.True(pairs.Remove(new KeyValuePair<string, int>("b", 2)));

            var dictionary = (ListDictionary<string, int>)pairs;
            // Each loop changes the dictionary and breaks before the next MoveNext, which shows
            // the change itself does not throw. First "a" goes, then c becomes 1, then d is added
            // with c's value 1.
            foreach (var pair in dictionary) { dictionary.Remove(pair.Key); break; }
            foreach (var key in dictionary.Keys) { dictionary[key] = 1; break; }
            foreach (var value in dictionary.Values) { dictionary["d"] = value; break; }
            Assert.Equal(new[] { "c", "d" }, dictionary.Keys);
            Assert.Equal(new[] { 1, 1 }, dictionary.Values);
        }

        [Fact]
        public void WeakDictionariesRemoveOnlyMatchingPairsAndHonourTheKeyComparer()
        {
            object value = new object(), other = new object();
            var byValue = new WeakValueDictionary<string, object> { { "k", value } };
            Assert.False(byValue.Remove(new KeyValuePair<string, object>("k", other)));
            Assert.True(byValue.Remove(new KeyValuePair<string, object>("k", value)) && byValue.Count == 0);

            var byKey = new WeakDictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "Key", value } };
            Assert.True(byKey.ContainsKey("KEY") && byKey["kEY"] == value);
            Assert.Throws<ArgumentException>(() => byKey.Add("KEY", other));
            // The key matches under the comparer but the value does not, so nothing is removed.
            Assert.False(byKey.Remove(new KeyValuePair<string, object>("key", other)));
            Assert.True(byKey.Remove(new KeyValuePair<string, object>("KEY", value)) && byKey.Count == 0);
            // Keeps both objects reachable to the end, so the weak entries cannot be collected
            // mid-test.
            GC.KeepAlive(value);
            GC.KeepAlive(other);
        }

        [Fact]
        public void WeakHashSetCountsAndEnumeratesNullAndPrunesCollectedItems()
        {
            // Each case runs once with the default constructor and once with a comparer.
            foreach (var set in new[] { new WeakHashSet<string>(), new WeakHashSet<string>(StringComparer.OrdinalIgnoreCase) })
            {
                // Null counts as a member: it is counted and enumerated.
                set.Add(null);
                set.Add("kept");
                // Added from a thread that then ends, so nothing keeps the item alive.
                var thread = new Thread(() => set.Add(new string('x', 3)));
                thread.Start();
                thread.Join();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Only null and "kept" remain after the collection.
                Assert.Equal(2, set.Count);
                var items = new List<string>();
                foreach (var item in set) { items.Add(item); }
                Assert.Equal(new[] { null, "kept" }, items.OrderBy(item => item));
            }
        }

        [Fact]
        public void RangeComparisonsAndEqualityOperatorHoldWithNulls()
        {
            // Reversed bounds are swapped, so From becomes "c".
            var range = new Range<string>("m", "c");
            Assert.Equal("c", range.From);
            // Both bounds are inclusive.
            Assert.True(range.IsInRange("c") && range.IsInRange("m") && range.IsInRange("d"));
            Assert.False(range.IsInRange("n") || range.IsInRange(null));
            Assert.True(new Range<string>(null, "c").IsInRange("a"));
            Assert.False(new Range<string>("c", null).IsInRange("a"));

            Range<string> none = null;
            Assert.True(none == null);
            // The operators handle null on either side without throwing.
            Assert.False(range == null || null == range);
            Assert.True(range == new Range<string>("c", "m"));
            Assert.True(range != new Range<string>("c", null));
            // The default range equals one with both bounds null.
            Assert.True(new Range<string>() == new Range<string>(null, null));
        }
    }
}
