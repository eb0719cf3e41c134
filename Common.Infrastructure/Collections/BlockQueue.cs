/*
 * Blocking FIFO queue: Add enqueues an item and sets a manual-reset event, and GetNext raises
 * OnEmpty and waits on that event while the queue is empty, then dequeues under a lock on the
 * queue. The event stays set until the last item is taken. Setting IsCompleted to true wakes all
 * waiting consumers and makes GetNext return null even if items remain; setting it to false resets
 * the event, so consumers block again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Common.Infrastructure.Collections
{
	public class BlockQueue<T> where T : class
	{
		public event Action OnEmpty;
		private readonly ManualResetEvent _newWorkItemWaitHandler = new ManualResetEvent(false);
		private readonly Queue<T> _list = new Queue<T>();
		private object _exit;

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
          get{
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
				_list.Enqueue(item);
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
					_newWorkItemWaitHandler.WaitOne();
				}

				// Completion is checked after waking, so it takes priority over items still
				// queued.
				if (IsCompleted) return null;

				lock (_list)
				{
					// Another consumer may have taken the item that woke this one; wait again.
					if (_list.Count == 0) continue;
					item = _list.Dequeue();
					// Reset only once empty, so consumers still waiting see the items left.
					if (_list.Count == 0) _newWorkItemWaitHandler.Reset();
				}
				return item;
			}
		}

		private void RaiseOnEmpty()
		{
			if (OnEmpty != null)
				OnEmpty();
		}

	}
}
