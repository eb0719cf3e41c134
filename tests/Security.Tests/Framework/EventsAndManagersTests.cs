using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.UI.Data.ObjectManager;
using Zalvetor.Common.UI.Data.Tree;
using Zalvetor.Common.UI.Services.Events;
using Zalvetor.Common.UI.Services.Selection;
using Zalvetor.Common.UI.Utils;

namespace Security.Tests.Framework
{
    /// <summary>
    /// The objects and selection managers publish through the events manager that ServiceManager
    /// holds, registered here as ApplicationHost registers it.
    /// </summary>
    [Collection("ServiceManager")]
    public class EventsAndManagersTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own events manager and
        /// no subscriber from one test sees another test's publishes.
        /// </summary>
        private readonly EventsManager _events = new EventsManager();

        public EventsAndManagersTests()
        {
            // ServiceManager is static and shared. The collection attribute keeps these tests from
            // running alongside others that register into it.
            ServiceManager.Register<IEventsManager>(() => _events);
        }

        public class TextEvent : EventBaseImpl<string>
        {
        }

        private class Subscriber
        {
            /// <summary>
            /// This is static because the subscriber instance itself has to become unreachable for
            /// the collection check. Reset it before use.
            /// </summary>
            public static int Received;

            public void Receive(string text)
            {
                Received++;
            }
        }

        /// <summary>
        /// NoInlining keeps the Subscriber out of the test method's frame. There, the JIT could
        /// keep it reachable past GC.Collect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SubscribeWeakly(TextEvent textEvent)
        {
            textEvent.Subscribe(new Subscriber().Receive);
        }

        [Fact]
        public void SubscriberGetsThePayloadOnThePublisherThreadOrInTheBackground()
        {
            var textEvent = _events.GetEvent<TextEvent>();
            Assert.Same(textEvent, _events.GetEvent<TextEvent>());
            int publisherThread = Thread.CurrentThread.ManagedThreadId;
            var onPublisher = new List<Tuple<string, int>>();
            var inBackground = new TaskCompletionSource<int>();

            textEvent.Subscribe(text => onPublisher.Add(Tuple.Create(text, Thread.CurrentThread.ManagedThreadId)));
            // The filter lets only "hello" through. A second SetResult would throw on the
            // background thread.
            textEvent.Subscribe(text => inBackground.SetResult(Thread.CurrentThread.ManagedThreadId),
                                EThreadOption.BackgroundThread, true, text => text == "hello");
            textEvent.Publish("hello");
            textEvent.Publish("filtered out in the background");

            // This is checked without waiting, so delivery on the publisher thread has already
            // finished when Publish returns.
            Assert.Equal(Tuple.Create("hello", publisherThread), onPublisher.First());
            // Both publishes reach this unfiltered subscriber.
            Assert.Equal(2, onPublisher.Count);
            Assert.True(inBackground.Task.Wait(5000));
            Assert.NotEqual(publisherThread, inBackground.Task.Result);
        }

        [Fact]
        public void CollectedWeakSubscriberIsDroppedAndUnsubscribeStopsDelivery()
        {
            var textEvent = _events.GetEvent<TextEvent>();
            Subscriber.Received = 0;
            SubscribeWeakly(textEvent);
            // Collect and then wait for finalizers, so the weakly held subscriber is gone before
            // the publish.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            textEvent.Publish("nobody left");
            Assert.Equal(0, Subscriber.Received);

            var received = new List<string>();
            Action<string> action = received.Add;
            textEvent.Subscribe(action, true);
            Assert.True(textEvent.Contains(action));
            textEvent.Unsubscribe(action);
            Assert.False(textEvent.Contains(action));
            // Subscribe returns a value that Unsubscribe accepts, so either the returned value or
            // the delegate removes the subscription.
            textEvent.Unsubscribe(textEvent.Subscribe(action, true));
            textEvent.Publish("unheard");
            Assert.Empty(received);
        }

        [Fact]
        public void ObjectsAreKeptByTypeAndByKeySingletonsCreatedOnceAndChangesPublished()
        {
            IObjectsManager objects = new ObjectsManager();
            var changes = new List<WorldChangedEventDescription>();
            _events.GetEvent<WorldChangedEvent>().Subscribe(changes.Add, true);

            objects.Add("first");
            objects.Add("second");
            objects.Add("key", 1);
            Assert.Equal(new[] { "first", "second" }, objects.GetObjectsOfType<string>());
            Assert.Equal(new object[] { 1 }, objects.GetObjectsByKey("key"));
            // An unknown key or type gives null, not an empty sequence.
            Assert.Null(objects.GetObjectsByKey("other"));
            Assert.Null(objects.GetObjectsOfType<Uri>());
            Assert.True(objects.Remove<string>("first"));
            Assert.Equal(new[] { "second" }, objects.GetObjectsOfType<string>());
            // Three adds and one remove, with one change published for each.
            Assert.Equal(4, changes.Count);

            var tree = objects.GetOrCreateAndGetSingletonObjectByKey<Tree>("tree");
            Assert.Same(tree, objects.GetOrCreateAndGetSingletonObjectByKey<Tree>("tree"));
            Assert.True(objects.RemoveSingletonObjectByKey("tree"));
            Assert.NotSame(tree, objects.GetOrCreateAndGetSingletonObjectByKey<Tree>("tree"));
        }

        [Fact]
        public void SubscriberThrowingOnTheFirstAddUnderAKeyLeavesTheKeysUnlocked()
        {
            IObjectsManager objects = new ObjectsManager();
            _events.GetEvent<WorldChangedEvent>().Subscribe(change => { throw new InvalidOperationException(); }, true);

            Assert.Throws<InvalidOperationException>(() => objects.Add("key", 1));
            // This runs on another thread because a monitor lock is reentrant. The same thread
            // would get through even if the lock were still held.
            Assert.True(Task.Run(() => objects.Remove("key")).Wait(5000));
        }

        [Fact]
        public void SelectionChangesArePublishedWithTheNewSelection()
        {
            var published = new List<object[]>();
            InfraEvents.SelectionChangedEvent.Subscribe(change => published.Add(change.Selection.ToArray()), true);
            ISelectionManager selection = new SelectionManager();

            selection.Add("a", ESelectionMode.New);
            selection.AddRange(new object[] { "b", "c" }, ESelectionMode.New);
            selection.ClearSelection();

            // Three calls give two publishes: ClearSelection publishes nothing here.
            Assert.Equal(2, published.Count);
            Assert.Equal(new object[] { "a" }, published[0]);
            // The order inside a range selection is not fixed, so it is sorted before the
            // comparison.
            Assert.Equal(new object[] { "b", "c" }, published[1].OrderBy(o => o));
            Assert.Empty(selection.Selection);
        }
    }
}
