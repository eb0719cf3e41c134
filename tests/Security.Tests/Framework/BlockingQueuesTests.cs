using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Collections;
using Xunit;

namespace Security.Tests.Framework
{
    public class BlockingQueuesTests
    {
        [Fact]
        public void ItemsGivenByOneThreadAreTakenByAnotherInOrder()
        {
            var queue = new BlockQueue<string>();
            var producer = new Thread(() =>
            {
                foreach (var item in new[] { "1", "2", "3" })
                    queue.Add(item);
            });
            producer.Start();

            // GetNext blocks until each item arrives, so the three calls receive the items in the
            // order they were added.
            Assert.Equal(new[] { "1", "2", "3" }, new[] { queue.GetNext(), queue.GetNext(), queue.GetNext() });
            producer.Join();
        }

        [Fact]
        public void TakingFromAnEmptyQueueWaitsUntilAnItemComesOrTheQueueIsCompleted()
        {
            var queue = new BlockQueue<string>();
            // OnEmpty is raised just before a taker starts waiting.
            var takerWaits = new AutoResetEvent(false);
            queue.OnEmpty += () => takerWaits.Set();

            var taken = Task.Run(() => queue.GetNext());
            // Waiting for OnEmpty first ensures the taker is already blocked before the item is
            // added, so the Add has to wake a waiter.
            Assert.True(takerWaits.WaitOne(5000));
            // No result within 200 ms shows the taker is blocked rather than returning early.
            Assert.False(taken.Wait(200));
            queue.Add("late");
            Assert.True(taken.Wait(5000));
            Assert.Equal("late", taken.Result);

            var waiting = Task.Run(() => queue.GetNext());
            Assert.True(takerWaits.WaitOne(5000));
            Assert.False(waiting.Wait(200));
            // Completing the queue releases the waiting taker with null instead of an item.
            queue.IsCompleted = true;
            Assert.True(waiting.Wait(5000));
            Assert.Null(waiting.Result);
        }

        [Fact]
        public void KeyedCollectionFindsAQueuedItemByItsKeyUntilItIsTakenOrRemoved()
        {
            // Each item is keyed by its first letter, so "a1" has the key "a".
            var items = new BlockKeyCollection<string, string>(item => item.Substring(0, 1));
            items.Add("a1");
            items.Add("b2");

            string found;
            Assert.True(items.TryGetValue("b", out found));
            Assert.Equal("b2", found);
            // Peek returns the oldest item without taking it; GetNext then removes both the item
            // and its key.
            Assert.Equal("a1", items.Peek());
            Assert.Equal("a1", items.GetNext());
            Assert.False(items.TryGetValue("a", out found));
            items.Remove("b2");
            Assert.False(items.TryGetValue("b", out found));
            Assert.Equal(0, items.Count);
        }

        [Fact]
        public void ItemsLeftQueuedWakeATakerThatWasAboutToWait()
        {
            // OnEmpty runs on the taker just before it waits; there another taker takes one of two
            // new items, and the one left must still wake the first taker.
            var queue = new BlockQueue<string>();
            // The Count check stops the handler from adding again if it is raised while items are
            // still queued.
            queue.OnEmpty += () => { if (queue.Count == 0) { queue.Add("1"); queue.Add("2"); Assert.Equal("1", queue.GetNext()); } };
            var taken = Task.Run(() => queue.GetNext());
            var keyed = new BlockKeyCollection<string, string>(item => item);
            keyed.OnEmpty += () => { if (keyed.Count == 0) { keyed.Add("a"); keyed.Add("b"); Assert.Equal("a", keyed.GetNext()); } };
            var peeked = Task.Run(() => keyed.Peek());

            bool done = taken.Wait(5000) && peeked.Wait(5000);
            // Completing both before the asserts releases any taker still blocked after a failed
            // wait, so the test cannot hang.
            queue.IsCompleted = keyed.IsCompleted = true;
            Assert.True(done);
            Assert.Equal("2", taken.Result);
            Assert.Equal("b", peeked.Result);
        }
    }
}
