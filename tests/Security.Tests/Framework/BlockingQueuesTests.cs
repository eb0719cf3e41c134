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
            Assert.True(takerWaits.WaitOne(5000));
            Assert.False(taken.Wait(200));
            queue.Add("late");
            Assert.True(taken.Wait(5000));
            Assert.Equal("late", taken.Result);

            var waiting = Task.Run(() => queue.GetNext());
            Assert.True(takerWaits.WaitOne(5000));
            Assert.False(waiting.Wait(200));
            queue.IsCompleted = true;
            Assert.True(waiting.Wait(5000));
            Assert.Null(waiting.Result);
        }

        [Fact]
        public void KeyedCollectionFindsAQueuedItemByItsKeyUntilItIsTakenOrRemoved()
        {
            var items = new BlockKeyCollection<string, string>(item => item.Substring(0, 1));
            items.Add("a1");
            items.Add("b2");

            string found;
            Assert.True(items.TryGetValue("b", out found));
            Assert.Equal("b2", found);
            Assert.Equal("a1", items.Peek());
            Assert.Equal("a1", items.GetNext());
            Assert.False(items.TryGetValue("a", out found));
            items.Remove("b2");
            Assert.False(items.TryGetValue("b", out found));
            Assert.Equal(0, items.Count);
        }
    }
}
