/*
 * Holds items through WeakReference so that membership does not keep them alive. Dead entries are
 * pruned lazily: GetStrongList prunes them during Contains and CopyTo, and GetEnumerator prunes
 * them once it has run to the end. Until then Count still includes entries whose targets were
 * collected.
 */
using System.Collections;
using System.Collections.Generic;

namespace LorroTix.Collections.Weak
{
    /// <summary>
    /// 真正的弱聯集需要自己作list
    /// WeakReferenceToSomething用作list會有效率問題之類
    /// https://msdn.microsoft.com/en-us/library/system.weakreference.aspx
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class WeakCollection<T> : ICollection<T> where T : class
    {
        /// <summary>
        /// Can hold dead references and repeated entries for the same object.
        /// </summary>
        readonly List<System.WeakReference> _innerList;

        public WeakCollection()
        {
            _innerList = new List<System.WeakReference>();
        }

        public void Add(T item)
        {
            // A null item produces a reference whose Target is already null, so the next scan
            // prunes it.
            _innerList.Add(new System.WeakReference(item));
        }

        public void Clear()
        {
            _innerList.Clear();
        }

        public bool Contains(T item)
        {
            // Matches with the element type's equality, while Remove matches by reference.
            return GetStrongList().Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            GetStrongList().CopyTo(array, arrayIndex);
        }

        List<T> GetStrongList()
        {
            // The capacity is an upper bound, because some targets may be dead.
            List<T> result = new List<T>(_innerList.Count);
            for (int i = 0; i < _innerList.Count; i++)
            {
                // Reading Target into a local keeps the object alive for the rest of the loop.
                T t = _innerList[i].Target as T;
                if (t == null)
                {
                    // Removing every failed reference. It's a process cost.
                    _innerList.RemoveAt(i);
                    // Moving i back makes the loop recheck the element that shifted into slot i.
                    // Example: with dead entries at 2 and 3, removing 2 moves the old 3 to 2,
                    // which is checked next.
                    i--;
                }
                else
                    result.Add(t);
            }
            return result;
        }

        public int Count
        {
            get { return _innerList.Count; }
        }


        bool ICollection<T>.IsReadOnly
        {
            // Comes from the inner List, which is writable.
            get { return ((ICollection<System.WeakReference>)_innerList).IsReadOnly; }
        }

        public bool Remove(T item)
        {
            for (int i = 0; i < _innerList.Count; i++)
            {
                // Matches by reference only, and removes the first matching entry.
                if (object.ReferenceEquals(_innerList[i].Target, item))
                {
                    // Removes the EXACT element. There may be more than 1 of these in list.
                    _innerList.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Collects dead positions instead of removing them in the loop, so indexes stay valid
            // while items are yielded. The pruning after the loop runs only if the caller
            // enumerates to the end.
            List<int> deadIndexes = null;
            for (int i = 0; i < _innerList.Count; i++)
            {
                // Cleaning not-alive references
                System.WeakReference wr = _innerList[i];
                object tempTarget = wr.Target;
                // IsAlive is read after tempTarget took a strong reference, so a live result
                // cannot be collected before it is yielded.
                if (wr.IsAlive)
                    // If it's alive now, it's still alive at this point because of the assignment into a non-weak variable
                    yield return (T)tempTarget;
                else
                {
                    if (deadIndexes == null) deadIndexes = new List<int>();
                    deadIndexes.Add(i);
                }
            }
            // Removing from the highest index down keeps the earlier indexes valid. Example: dead
            // at 1 and 3, remove 3 first, then 1.
            if (deadIndexes != null)
                for (int i = deadIndexes.Count - 1; i >= 0; i--)
                    _innerList.RemoveAt(deadIndexes[i]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
