/*
 * Checks the collection helpers. ObservableDictionary raises a cancelable changing event before
 * each change and a changed event after it, with index and pair details.
 * SmoothAddObservableCollection releases added items to its base list in buffers on a timer.
 * Factory<Tile> lends out pooled objects. GeneralStringEqualityComparer ignores case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xunit;
using ZenvoVo.Collections;
using ZenvoVo.Common;

namespace ZenvoVo.Tests.Library
{
    public class CollectionsTests
    {
        public class Tile { }

        [Fact]
        public void A_change_can_be_vetoed_before_it_happens_and_is_announced_after()
        {
            ObservableDictionary<string, int> dictionary = new ObservableDictionary<string, int>();
            List<string> events = new List<string>();
            // Only removals are vetoed, by setting IsCanceled in the changing handler.
            dictionary.CollectionChanging += (s, e) => { events.Add("changing " + e.Action); e.IsCanceled = e.Action == NotifyCollectionChangedAction.Remove; };
            dictionary.CollectionChanged += (s, e) => events.Add("changed " + e.Action);

            dictionary.Add("a", 1);
            dictionary["a"] = 2;
            bool removed = dictionary.Remove("a");

            // A canceled remove returns false, keeps the value, and raises no changed event.
            Assert.False(removed);
            Assert.Equal(2, dictionary["a"]);
            // Assigning to an existing key is a Replace, not an Add.
            Assert.Equal(new[] { "changing Add", "changed Add", "changing Replace", "changed Replace", "changing Remove" }, events);
        }

        [Fact]
        public void Each_change_is_announced_with_its_pair_at_the_position_of_its_key()
        {
            ObservableDictionary<string, int> dictionary = new ObservableDictionary<string, int> { { "thumbnail", 120 } };
            List<NotifyCollectionChangedEventArgs> events = new List<NotifyCollectionChangedEventArgs>();
            dictionary.CollectionChanged += (s, e) => events.Add(e);

            dictionary["large"] = 640;
            dictionary["large"] = 800;
            dictionary.Remove("large");

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace, NotifyCollectionChangedAction.Remove }, events.Select(e => e.Action));
            // "large" is added after "thumbnail", so it sits at index 1, and the replace reports
            // the same index.
            Assert.Equal(new[] { 1, 1 }, new[] { events[0].NewStartingIndex, events[1].NewStartingIndex });
            Assert.Equal(1, events[2].OldStartingIndex);
            // The removed item is the pair with its latest value, 800.
            Assert.Equal(new KeyValuePair<string, int>("large", 800), events[2].OldItems[0]);
        }

        [Fact]
        public void A_pair_is_found_and_removed_only_with_its_own_value()
        {
            ICollection<KeyValuePair<string, int>> pairs = new ObservableDictionary<string, int> { { "thumbnail", 120 }, { "large", 640 } };

            // A matching key alone is not enough; the value must match too.
            Assert.False(pairs.Contains(new KeyValuePair<string, int>("thumbnail", 640)));
            Assert.False(pairs.Remove(new KeyValuePair<string, int>("thumbnail", 640)));
            Assert.True(pairs.Remove(new KeyValuePair<string, int>("thumbnail", 120)));
            Assert.Equal("large", Assert.Single(pairs).Key);
        }

        [Fact]
        public void Added_items_come_in_by_the_buffer_on_the_timer()
        {
            // BufferCount is 2 and TimeDelay is 20 ms.
            SmoothAddObservableCollection<int> collection = new SmoothAddObservableCollection<int> { BufferCount = 2, TimeDelay = TimeSpan.FromMilliseconds(20) };
            foreach (int i in Enumerable.Range(1, 5)) collection.Add(i);
            // The same object seen as its base type. Its Count shows only the items released so
            // far, while the derived Count reports all five that were added.
            ObservableCollection<int> shown = collection;

            Assert.Equal(5, collection.Count);
            // Only one item appears at once; the rest arrive on the timer.
            Assert.Single(shown);
            // Page.RunUntil pumps the timer until all five items are shown or it gives up.
            Assert.True(Page.RunUntil(() => shown.Count == 5));
            // Items are released in the order they were added.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, shown);
        }

        [Fact]
        public void An_item_added_once_all_are_shown_goes_at_the_end()
        {
            SmoothAddObservableCollection<string> collection = new SmoothAddObservableCollection<string> { BufferCount = 2, TimeDelay = TimeSpan.FromMilliseconds(60) };
            foreach (string item in new[] { "a", "b", "c", "d", "e" }) collection.Add(item);
            ObservableCollection<string> shown = collection;
            Assert.True(Page.RunUntil(() => shown.Count == 5));

            collection.Add("f");

            // Once everything is shown, a new item appears at the end at once, with no pumping.
            Assert.Equal(new[] { "a", "b", "c", "d", "e", "f" }, shown);
        }

        [Fact]
        public void A_returned_object_is_lent_again_and_an_empty_pool_makes_more()
        {
            // Factory<Tile>.Current is one shared pool.
            Factory<Tile> pool = Factory<Tile>.Current;
            Tile first = pool.BorrowMapTile();
            pool.ReturnMapTile(first);

            List<Tile> borrowed = Enumerable.Range(0, 11).Select(i => pool.BorrowMapTile()).ToList();

            // The returned tile comes back on the tenth borrow, not the first. All 11 borrowed
            // tiles are distinct, and the pool's Count is 11 afterwards.
            Assert.Same(first, borrowed[9]);
            Assert.Equal(11, borrowed.Distinct().Count());
            Assert.Equal(11, pool.Count);
        }

        [Fact]
        public void Keys_compare_without_regard_to_case()
        {
            // Keys differing only in case are the same key, so adding "INITPARAMS" throws.
            Dictionary<string, int> dictionary = new Dictionary<string, int>(new GeneralStringEqualityComparer()) { { "InitParams", 1 } };

            Assert.True(dictionary.ContainsKey("initparams"));
            Assert.Throws<ArgumentException>(() => dictionary.Add("INITPARAMS", 2));
        }
    }
}
