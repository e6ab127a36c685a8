/*
 * Contrasts the two indexed lookup kinds when a section loses its last item, and checks the change
 * events the first kind announces. An Observer collects the events of the subscription. The second
 * test runs removals and a move inside one section until that section is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Logics.Domains;
using Xunit;

namespace Garvivik.Tests.Client
{
    /// <summary>
    /// Task lists keep their sections in these lookups: the searched and labelled lists drop a
    /// section when its last task goes, the sortable lists keep it; every change is announced.
    /// </summary>
    public class IndexedLookupTests
    {
        [Fact]
        public void Without_empty_key_drops_a_section_with_its_last_item()
        {
            var lookup = new IndexedLookupWithoutEmptyKey<string, int>();
            var events = new List<IndexedLookupChangedEvent<string, int>>();
            // The observer records every change event. The subscription lasts until the end of the
            // test.
            using var subscription = lookup.Subscribe(new Observer(events));

            lookup.Add("b", 1);
            lookup.Add("a", 2);
            // Removing b's only item drops key b, and the last event announced is a key removal.
            lookup.Remove("b", 1);

            Assert.Equal(new[] { "a" }, lookup.Keys.ToArray());
            Assert.IsType<IndexedLookupRemoveKeyEvent<string, int>>(events.Last());
            // Indexing with a missing key gives an empty section without adding the key, as the
            // Contains check after it shows.
            Assert.Empty(lookup["missing"].Items);
            Assert.False(lookup.Contains("missing"));
        }

        [Fact]
        public void With_empty_key_keeps_the_section_and_moves_within_it()
        {
            var lookup = new IndexedLookupWithEmptyKey<string, int>();
            lookup.AddRange("a", new[] { 1, 2, 3 });
            lookup.Remove("a", 2);
            // The move runs on the two remaining items, 1 and 3, before both are removed.
            lookup.MoveAt("a", 0, 1);
            lookup.Remove("a", 1);
            lookup.Remove("a", 3);

            // The key survives with no items, unlike with the other lookup kind.
            Assert.True(lookup.Contains("a"));
            Assert.Empty(lookup["a"].Items);
        }

        /// <summary>
        /// Collects OnNext values only. Errors and completion are ignored because the tests assert
        /// only on the recorded events.
        /// </summary>
        private sealed class Observer : System.IObserver<IndexedLookupChangedEvent<string, int>>
        {
            private readonly List<IndexedLookupChangedEvent<string, int>> _events;
            public Observer(List<IndexedLookupChangedEvent<string, int>> events) => _events = events;
            public void OnNext(IndexedLookupChangedEvent<string, int> value) => _events.Add(value);
            public void OnError(System.Exception error) { }
            public void OnCompleted() { }
        }
    }
}
