/*
 * Wraps a root TreeNode and raises one CollectionChanged event for changes in any node it has
 * subscribed to, passing the changed node as sender. Nodes added through AddItem are subscribed
 * before being attached, and RemoveItem unsubscribes the node it removes. Subscribers are stored
 * in a delegate field updated by compare-and-swap, so adding and removing handlers needs no lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Zalvetor.Common.UI.Data.Tree
{
    public class Tree : INotifyCollectionChanged , IEnumerable<TreeNode>
    {
        private readonly TreeNode _ROOT = new TreeNode();
        /// <summary>
        /// Starts as an empty delegate, so Node_CollectionChanged can invoke it without a null
        /// check even when there are no subscribers.
        /// </summary>
        private NotifyCollectionChangedEventHandler CollectionChangedHandeler = delegate { };

        public Tree()
        {
            Subscribe(_ROOT);
        }

        public Tree(Comparison<object> compare)
        {
            // Replaces the root created by the field initializer before subscribing, so only this
            // comparing root forwards events.
            _ROOT = new TreeNode(compare);
            Subscribe(_ROOT);
        }

        private void Subscribe(TreeNode Node)
        {
            Node.CollectionChanged += Node_CollectionChanged;
        }

        private void Unsubscribe(TreeNode Node)
        {
            Node.CollectionChanged -= Node_CollectionChanged;
        }

        private void Node_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CollectionChangedHandeler(sender, e);
        }

        public TreeNode ROOT { get { return _ROOT; } }

        public TreeNode AddItem(TreeNode Parent , object Item , Comparison<object> compare = null )
        {
        	var node = new TreeNode(Item, compare);
            // Subscribed before AddChild, so the new node's later changes are forwarded.
            Subscribe(node);
            Parent.AddChild(node);
            return node;
        }

        public bool RemoveItem(TreeNode Parent, object Item)
        {
            bool removed = false;
            TreeNode toBeRemoved = null;

            foreach (var item in Parent.Children)
            {
                // Compares by Data.Equals with no break, so if several children match, the last
                // one is removed.
                if (item.Data.Equals(Item))
                    toBeRemoved = item;
            }

            if (toBeRemoved != null)
            {
                Unsubscribe(toBeRemoved);
                removed = RemoveChild(Parent, toBeRemoved);
            }
            return removed;
        }

        public bool RemoveChild(TreeNode Parent, TreeNode ChildToRemove)
        {
            return Parent.RemoveChild(ChildToRemove);
        }

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler original;
                NotifyCollectionChangedEventHandler collectionChanged = CollectionChangedHandeler;
                do
                {
                    original = collectionChanged;
                    // Retries if another thread changed the field between the read and
                    // CompareExchange. The returned value becomes the next original to combine
                    // with.
                    NotifyCollectionChangedEventHandler combined = (NotifyCollectionChangedEventHandler)Delegate.Combine(original, value);
                    collectionChanged = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.CollectionChangedHandeler, combined, original);
                }
                while (collectionChanged != original);
            }
            remove
            {
                NotifyCollectionChangedEventHandler original;
                NotifyCollectionChangedEventHandler collectionChanged = CollectionChangedHandeler;
                do
                {
                    original = collectionChanged;
                    // Same retry loop as add. Removing a handler that is not present leaves the
                    // list unchanged.
                    NotifyCollectionChangedEventHandler remaining = (NotifyCollectionChangedEventHandler)Delegate.Remove(original, value);
                    collectionChanged = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.CollectionChangedHandeler, remaining, original);
                }
                while (collectionChanged != original);

            }

        }


        #endregion
        #region IEnumerable<TreeNode> Members

        public IEnumerator<TreeNode> GetEnumerator()
        {
            // Yields what enumerating the root yields; the root itself is not returned.
            foreach (var child in ROOT)
            {
                yield return child;
            }
        }

        #endregion
        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }

}
