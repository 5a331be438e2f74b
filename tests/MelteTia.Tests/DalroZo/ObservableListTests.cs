/*
 * Checks that the two observable lists keep their items in order and raise one CollectionChanged
 * event per change. Each test subscribes after construction, so the constructor's items raise no
 * recorded event.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DalroZo.Libraries.ObservableClass;
using Xunit;

namespace MelteTia.Tests.DalroZo
{
    public class ObservableListTests
    {
        [Fact]
        public void ObservableList_AddsKeepOrderAndRaiseAddWithIndex()
        {
            var list = new ObservableList<int>(new[] { 2 });
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            list.AddLast(4);
            list.AddFirst(1);
            // AddAfter and AddBefore take an existing item, not a position: 3 goes after the 2 of
            // [1, 2, 4], at index 2.
            list.AddAfter(2, 3);
            list.AddBefore(1, 0);

            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, list.ToArray());
            Assert.All(events, e => Assert.Equal(NotifyCollectionChangedAction.Add, e.Action));
            // events[0], from AddLast, is not checked; AddFirst and AddBefore both insert at index
            // 0.
            Assert.Equal(new[] { 0, 2, 0 }, new[] { events[1].NewStartingIndex, events[2].NewStartingIndex, events[3].NewStartingIndex });
        }

        [Fact]
        public void ObservableList_RemovesRaiseRemoveWithTheItemsIndex()
        {
            // WPF refuses a Remove event without the item's position.
            var list = new ObservableList<string>(new[] { "a", "b", "a", "c", "a" });
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            Assert.True(list.Remove("b"));
            // A missing item returns false and raises no event, which is why only three events are
            // counted.
            Assert.False(list.Remove("x"));
            list.RemoveLast();
            list.RemoveFirst();

            Assert.Equal(new[] { "a", "c" }, list.ToArray());
            Assert.Equal(3, events.Count);
            Assert.All(events, e => Assert.Equal(NotifyCollectionChangedAction.Remove, e.Action));
            // Traced: [a,b,a,c,a] loses b at 1, then the last a at 3 of [a,a,c,a], then the first
            // a at 0.
            Assert.Equal(new[] { 1, 3, 0 }, new[] { events[0].OldStartingIndex, events[1].OldStartingIndex, events[2].OldStartingIndex });
            Assert.Equal("b", events[0].OldItems[0]);
        }

        [Fact]
        public void ObservableLinkedList_ChangesKeepOrderAndRaiseEvents()
        {
            var list = new ObservableLinkedList<int>();
            var actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            list.Add(1);
            list.Add(3);
            list.Insert(1, 2);
            // Index 3 equals the count of [1, 2, 3], so this insert appends.
            list.Insert(3, 4);
            list.AddFirst(0);
            list.RemoveAt(1);
            list.Remove(3);
            list.RemoveLast();
            // [0,1,2,3,4] becomes [0,2,3,4], then [0,2,4], then [0,2]; the indexer replaces the 0.
            list[0] = 9;

            Assert.Equal(new[] { 9, 2 }, list.ToArray());
            Assert.Equal(1, list.IndexOf(2));
            Assert.Equal(-1, list.IndexOf(7));
            Assert.Equal(9, actions.Count);
            Assert.Equal(NotifyCollectionChangedAction.Replace, actions[8]);
        }
    }
}
