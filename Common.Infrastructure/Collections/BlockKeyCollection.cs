/*
 * Hands items from producer threads to consumer threads in arrival order, and also indexes each
 * item by a key taken from it with the supplied extractor. Add puts an item on both the list and
 * the index and sets a manual-reset event. GetNext and Peek raise OnEmpty and then block on that
 * event while the list is empty. Both collections are guarded by a lock on the list object, so
 * they change together. Setting IsCompleted to true wakes every waiter and makes GetNext and Peek
 * return null, even if items remain.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Common.Infrastructure.Collections
{
	public class BlockKeyCollection<K,T> where T : class
	{
		public event Action OnEmpty;
		/// <summary>
		/// Set while items are present or after completion; reset only when the list empties or
		/// completion is cleared.
		/// </summary>
		private readonly ManualResetEvent _newWorkItemWaitHandler = new ManualResetEvent(false);
		private readonly List<T> _list = new List<T>(10);
        private readonly Dictionary<K,T> _keys = new Dictionary<K, T>();
		/// <summary>
		/// Completion flag: any non-null object means completed, swapped atomically with
		/// Interlocked.Exchange.
		/// </summary>
		private object _exit;

        private readonly Func<T,K> _keyExtractor;

        public BlockKeyCollection(Func<T,K> keyExtractor)
		{
            _keyExtractor = keyExtractor;
		}

        public bool IsCompleted
		{
			set
			{
                if (value)
				{
                    Interlocked.Exchange(ref _exit, new object());
					_newWorkItemWaitHandler.Set();
				}
				else
				{
                    Interlocked.Exchange(ref _exit, null);
					_newWorkItemWaitHandler.Reset();
				}
			}
			get
			{
                return _exit != null;
			}
		}

		public int Count
		{
			get
			{
				int count;
				lock (_list)
				{
					count = _list.Count;
				}
				return count;
			}
		}

		public void Add(T item)
		{
			lock (_list)
			{
				_list.Add(item);
				// Keys must be unique, because Dictionary.Add throws ArgumentException on a
				// duplicate key.
				_keys.Add(_keyExtractor(item), item);
				_newWorkItemWaitHandler.Set();
			}
		}

        public T GetNext()
        {
            T item = null;
            int count = 0;

            while (true)
            {
                lock (_list)
                {
                    count = _list.Count;
                }

                if (count == 0)
                {
                    RaiseOnEmpty();
                    // Returns at once while the event is still set, for example after two Adds and
                    // one GetNext, since the event is reset only when the last item is taken.
                    _newWorkItemWaitHandler.WaitOne();
                }

                if (IsCompleted) return null;

                lock (_list)
                {
                    // Another consumer may have taken the item that woke this one; wait again.
                    if (_list.Count == 0) continue;
					item = _list[0];
                    _list.RemoveAt(0);
                    _keys.Remove(_keyExtractor(item));
                    // Reset only once empty, so consumers still waiting see the items left.
                    if (_list.Count == 0) _newWorkItemWaitHandler.Reset();
                }
                return item;
            }
        }
        /// <summary>
        /// Returns the head without removing it and leaves the event set, so a following GetNext
        /// gets the same item unless another consumer takes it first.
        /// </summary>
        public T Peek()
		{
			T item = null;
			int count = 0;

			while (true)
			{
				lock (_list)
				{
					count = _list.Count;
				}

				if (count == 0)
				{
					RaiseOnEmpty();
					_newWorkItemWaitHandler.WaitOne();
				}

				if (IsCompleted) return null;

				lock (_list)
				{
					// Another consumer may have taken the item that woke this one; wait again.
					if (_list.Count == 0) continue;
					item = _list[0];
				}
				return item;
			}
		}

		public void Remove(T item)
		{
			lock (_list)
			{
				_list.Remove(item);
                _keys.Remove(_keyExtractor(item));
                if (_list.Count == 0) _newWorkItemWaitHandler.Reset();
			}
		}

        public bool TryGetValue(K key, out T value)
        {
            bool exists = false;
            lock (_list)
            {
                exists = _keys.TryGetValue(key, out value);
            }
            return exists;
        }

		private void RaiseOnEmpty()
		{
			if (OnEmpty != null)
				OnEmpty();
		}

	}
}
