/*
 * Keeps shared observable collections in two registries, one per compile-time type and one per
 * string key, plus a map of lazily created singletons per key. Every collection it creates is
 * wired to OnCollectionChanged, which republishes each change as a WorldChangedEvent through the
 * events manager. A registry dictionary is locked for lookup and insertion, and a collection's own
 * lock guards its contents, so editing one collection need not hold the registry. Removing a whole
 * type or key unhooks its collection, so later edits to it publish nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.UI.Services.Events;

namespace Zalvetor.Common.UI.Data.ObjectManager
{
    internal class ObjectsManager : IObjectsManager
    {
        /// <summary>
        /// Keyed by typeof(T) at the call site, not by the object's runtime type.
        /// Add&lt;Base&gt;(derived) lands in the Base collection and is found only by
        /// GetObjectsOfType&lt;Base&gt;.
        /// </summary>
        private Dictionary<Type, INotifyCollectionChanged> _Type2Collection =
            new Dictionary<Type, INotifyCollectionChanged>();

        private Dictionary<string, INotifyCollectionChanged> _KeyToCollection =
            new Dictionary<string, INotifyCollectionChanged>();

        private Dictionary<string, object> _KeyToSingletonObject = new Dictionary<string, object>();

        public void Add<T>(T @object) where T : class
        {
            ObservableCollection<T> Collection;
            Type objectType = typeof (T);
            lock (_Type2Collection)
            {
                if (_Type2Collection.ContainsKey(objectType))
                    Collection = _Type2Collection[objectType] as ObservableCollection<T>;
                else
                {
                    Collection = new ObservableCollection<T>();
                    // Hooked once at creation under the registry lock, so two threads adding the
                    // first object of a type share one collection with one handler.
                    Collection.CollectionChanged += OnCollectionChanged;
                    _Type2Collection.Add(objectType, Collection);
                }
            }
            // The registry lock is released first. The item is added under the collection's lock,
            // and the change event fires from inside that lock on this thread.
            lock (Collection)
            {
                Collection.Add(@object);
            }
            
        }

        public bool Remove<T>(T @object) where T : class
        {
            bool objectRemoved = false;
            Type objectType = typeof (T);
            INotifyCollectionChanged Collection;

            lock (_Type2Collection)
            {
                // objectRemoved first means the collection was found, then whether the item was in
                // it. An unknown type returns false.
                objectRemoved = _Type2Collection.TryGetValue(objectType, out Collection);
            }

            if (objectRemoved)
            {
                lock (Collection)
                {
                    objectRemoved = (Collection as ObservableCollection<T>).Remove(@object);
                }   
            }

            
            return objectRemoved;
        }

        public bool Remove<T>() where T : class
        {
            bool objectRemoved = false;
            Type objectType = typeof (T);
            INotifyCollectionChanged Collection;

            lock (_Type2Collection)
            {
                if (_Type2Collection.TryGetValue(objectType, out Collection))
                {
                    Unsubscribe(Collection);
                    // The collection object survives for anyone holding it but no longer raises
                    // world changes. A later Add<T> creates a fresh one.
                    objectRemoved = _Type2Collection.Remove(objectType);                
                }
            }
            
            return objectRemoved;
        }

        /// <summary>
        /// Adds an object under the key specified.
        /// </summary>
        public void Add(string Key, object value)
        {
            INotifyCollectionChanged Collection;
            // Monitor is used instead of lock so the found path can release the registry before
            // taking the collection lock. The create path keeps the registry held until the new
            // collection is stored, hooked and filled.
            Monitor.Enter(_KeyToCollection);
            if (_KeyToCollection.TryGetValue(Key, out Collection))
            {
                Monitor.Exit(_KeyToCollection);
                lock (Collection)
                {
                    (Collection as ObservableCollection<object>).Add(value);
                }
            }
            else
            {
                try
                {
                    ObservableCollection<object> newCollection = new ObservableCollection<object>();
                    _KeyToCollection.Add(Key, newCollection);
                    Subscribe(newCollection);
                    // Added after Subscribe, so this first value is published as well.
                    newCollection.Add(value);
                }
                finally
                {
                    Monitor.Exit(_KeyToCollection);
                }
            }
        }

        /// <summary>
        /// Removes an object from the key specified.
        /// </summary>
        public bool Remove(string Key, object value)
        {
            bool objectRemoved = false;
            Monitor.Enter(_KeyToCollection);
            INotifyCollectionChanged Collection;
            if (_KeyToCollection.TryGetValue(Key, out Collection))
            {
                // Released before taking the collection lock, so the registry and a collection are
                // never held together on this path.
                Monitor.Exit(_KeyToCollection);
                lock (Collection)
                {
                    objectRemoved = (Collection as ObservableCollection<object>).Remove(value);
                }
            }
            else
            {
                Monitor.Exit(_KeyToCollection);
            }
            return objectRemoved;
        }

        public bool Remove(string Key)
        {
            bool objectRemoved = false;
            lock (_KeyToCollection)
            {
                INotifyCollectionChanged Collection;
                if (_KeyToCollection.TryGetValue(Key, out Collection))
                {
                    Unsubscribe(Collection);
                    objectRemoved = _KeyToCollection.Remove(Key);
                }
            }
            return objectRemoved;
        }

        /// <summary>
        /// Returns all objects of the type specified.
        /// </summary>
        public IEnumerable<T> GetObjectsOfType<T>() where T : class
        {
            Type objectType = typeof (T);
            INotifyCollectionChanged Collection;

            lock (_Type2Collection)
            {
                if (_Type2Collection.TryGetValue(objectType, out Collection))
                    return Collection as IEnumerable<T>;

            }
            return null;
        }

        public IEnumerable<object> GetObjectsByKey(string Key)
        {
            lock (_KeyToCollection)
            {
                INotifyCollectionChanged Collection;

                if (_KeyToCollection.TryGetValue(Key, out Collection))
                {
                    return Collection as IEnumerable<object>;
                }
            }
                
            return null;
        }

        public T GetOrCreateAndGetSingletonObjectByKey<T>(string Key) where T : class, new()
        {
            T returnedObject = null;

            lock (_KeyToSingletonObject)
            {
                object singletonObject;
                // Creation happens under the lock, so concurrent callers with one key get the same
                // instance. If the key already holds an object of another type, the as cast
                // returns null.
                if (_KeyToSingletonObject.TryGetValue(Key, out singletonObject))
                {
                    returnedObject = singletonObject as T;
                }
                else
                {
                    Type t = typeof (T);
                    singletonObject = Activator.CreateInstance(t);
                    _KeyToSingletonObject.Add(Key, singletonObject);
                    returnedObject = singletonObject as T;
                }
            }

            return returnedObject;
        }
        /// <summary>
        /// Removes the object under the key specified
        /// </summary>
        public bool RemoveSingletonObjectByKey(string Key)
        {
            lock (_KeyToSingletonObject)
            {
                // Only forgets the object; the next Get for this key creates a new instance.
                return _KeyToSingletonObject.Remove(Key);
            }
        }

        private void Subscribe(INotifyCollectionChanged Collection)
        {
            Collection.CollectionChanged += OnCollectionChanged;
        }

        private void Unsubscribe(INotifyCollectionChanged Collection)
        {
            Collection.CollectionChanged -= OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Sender is the changed collection itself, and Args carry the added or removed items.
            var worldChanged = new WorldChangedEventDescription(sender, e);
            IEventsManager manager = ServiceManager.Get<IEventsManager>();
            manager.GetEvent<WorldChangedEvent>().Publish(worldChanged);
        }
    }

    public class WorldChangedEventDescription
    {
        public object Sender { get; private set; }
        public NotifyCollectionChangedEventArgs Args { get; private set; }

        public WorldChangedEventDescription(object sender, NotifyCollectionChangedEventArgs e)
        {
            Sender = sender;
            Args = e;
        }
    }
}
