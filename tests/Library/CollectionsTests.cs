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
        public void L5_a_change_can_be_vetoed_before_it_happens_and_is_announced_after()
        {
            ObservableDictionary<string, int> dictionary = new ObservableDictionary<string, int>();
            List<string> events = new List<string>();
            dictionary.CollectionChanging += (s, e) => { events.Add("changing " + e.Action); e.IsCanceled = e.Action == NotifyCollectionChangedAction.Remove; };
            dictionary.CollectionChanged += (s, e) => events.Add("changed " + e.Action);

            dictionary.Add("a", 1);
            dictionary["a"] = 2;
            bool removed = dictionary.Remove("a");

            Assert.False(removed);
            Assert.Equal(2, dictionary["a"]);
            Assert.Equal(new[] { "changing Add", "changed Add", "changing Replace", "changed Replace", "changing Remove" }, events);
        }

        [Fact]
        public void A_removal_is_announced_with_its_key_and_value()
        {
            ObservableDictionary<string, int> dictionary = new ObservableDictionary<string, int> { { "thumbnail", 120 } };
            NotifyCollectionChangedEventArgs removed = null;
            dictionary.CollectionChanged += (s, e) => removed = e;

            dictionary.Remove("thumbnail");

            Assert.Equal(new KeyValuePair<string, int>("thumbnail", 120), removed.OldItems[0]);
        }

        [Fact]
        public void L6_added_items_come_in_by_the_buffer_on_the_timer()
        {
            SmoothAddObservableCollection<int> collection = new SmoothAddObservableCollection<int> { BufferCount = 2, TimeDelay = TimeSpan.FromMilliseconds(20) };
            foreach (int i in Enumerable.Range(1, 5)) collection.Add(i);
            ObservableCollection<int> shown = collection;

            Assert.Equal(5, collection.Count);
            Assert.Single(shown);
            Assert.True(Page.RunUntil(() => shown.Count == 5));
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

            Assert.Equal(new[] { "a", "b", "c", "d", "e", "f" }, shown);
        }

        [Fact]
        public void L7_a_returned_object_is_lent_again_and_an_empty_pool_makes_more()
        {
            Factory<Tile> pool = Factory<Tile>.Current;
            Tile first = pool.BorrowMapTile();
            pool.ReturnMapTile(first);

            List<Tile> borrowed = Enumerable.Range(0, 11).Select(i => pool.BorrowMapTile()).ToList();

            Assert.Same(first, borrowed[9]);
            Assert.Equal(11, borrowed.Distinct().Count());
            Assert.Equal(11, pool.Count);
        }

        [Fact]
        public void L26_keys_compare_without_regard_to_case()
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>(new GeneralStringEqualityComparer()) { { "InitParams", 1 } };

            Assert.True(dictionary.ContainsKey("initparams"));
            Assert.Throws<ArgumentException>(() => dictionary.Add("INITPARAMS", 2));
        }
    }
}
