/*
 * Models a tree node that carries a data object, a parent link and a sorted, observable list of
 * children that outside code can only read. Internal code builds the tree through AddChild and
 * RemoveChild, which keep each child's Parent in step with the list. Any change to the children
 * list is raised again as this node's own CollectionChanged, with the node as sender. Enumerating
 * a node walks its descendants level by level.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Zalvetor.Common.UI.Data.Tree
{
    public class TreeNode : INotifyCollectionChanged, INotifyPropertyChanged, IEnumerable<TreeNode>
    {
        // Default event handlers. This prevents having to use
        // null check when notyfing.
        public event NotifyCollectionChangedEventHandler CollectionChanged = (sender, e) => { };
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };

        private SortedObservableCollection<TreeNode> _Children = new SortedObservableCollection<TreeNode>(null);
        private TreeNode _Parent;
        private object _Data;
        private ReadOnlyObservableCollection<TreeNode> _ReadonlyChildren;

        internal TreeNode()
        {
            Init(null);
        }
        internal TreeNode(object Data, Comparison<object> compare)
            : this(compare)
        {
            _Data = Data;
        }

        internal TreeNode(Comparison<object> compare)
        {
            Init(compare);
        }

        /// <summary>
        /// Every constructor ends here, so this replaces the collection made by the field
        /// initializer. A comparison on data objects becomes one on nodes by comparing their Data,
        /// and a null comparison is passed on as null.
        /// </summary>
        private void Init(Comparison<object> compare)
        {
            _Children = new SortedObservableCollection<TreeNode>(
                compare == null ? null : new Comparison<TreeNode>((n1, n2) => compare(n1.Data, n2.Data))
            );
            _ReadonlyChildren = new ReadOnlyObservableCollection<TreeNode>(_Children);
            _Children.CollectionChanged += Children_CollectionChanged;
        }

        void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged(this, e);
        }

        public object Data { get { return _Data; } }

        internal TreeNode Parent { get { return _Parent; } set { _Parent = value; } }

        internal void AddChild(TreeNode child)
        {
            child.Parent = this;
            _Children.Add(child);
        }
        /// <summary>
        /// Parent is cleared even when the child was not in this list and the method returns false.
        /// </summary>
        internal bool RemoveChild(TreeNode child)
        {
            child.Parent = null;
            return _Children.Remove(child);
        }

        public ReadOnlyObservableCollection<TreeNode> Children { get { return _ReadonlyChildren; } }
        /// <summary>
        /// Yields descendants only, not this node. For a root R with children A and B, where A has
        /// child C, the order is A, B, C.
        /// </summary>
        public IEnumerator<TreeNode> GetEnumerator()
        {
            return new ChildrenLevelOrderEnumerator(this);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            // A node without data shows as an empty string.
            return _Data == null ? string.Empty : _Data.ToString();
        }

        /// <summary>
        /// Enumerator that "walks" the descendants of the root in level order. This means that enumerator will first return
        /// all nodes on first level, then all nodes on second level and so on...
        /// </summary>
        private class ChildrenLevelOrderEnumerator : IEnumerator<TreeNode>
        {
            TreeNode _Root;
            TreeNode _Current;
            /// <summary>
            /// The head of this queue is the node last returned as Current, and the nodes after it
            /// are not yet returned. _IsReseted makes the next MoveNext rebuild the queue from
            /// _Root.
            /// </summary>
            LinkedList<TreeNode> _Queue;
            bool _IsReseted = true;
            public ChildrenLevelOrderEnumerator(TreeNode Root)
            {
                _Root = Root;
            }

            public TreeNode Current
            {
                get { return _Current; }
            }

            public void Dispose()
            {
                Reset();
            }

            object System.Collections.IEnumerator.Current
            {
                get { return _Current; }
            }

            /// <summary>
            /// Each call removes the head, which is the node already returned, appends that node's
            /// children and returns the new head. For the tree above, [R] gives A with [A, B], then
            /// B with [B, C], then C with [C]. After that the queue empties, MoveNext returns false
            /// and Current stays at C.
            /// </summary>
            public bool MoveNext()
            {
                bool ret = false;
                if (_IsReseted)
                {
                    _IsReseted = false;
                    _Queue = new LinkedList<TreeNode>();
                    _Queue.AddLast(_Root);
                }

                //get the first item in the queue. if none, we are done
                LinkedListNode<TreeNode> curr = _Queue.First;
                if (curr != null)
                {
                    //remove it form the queue
                    _Queue.RemoveFirst();
                    //add all children
                    foreach (TreeNode child in curr.Value.Children)
                    {
                        _Queue.AddLast(child);
                    }
                    //Next queue top is next. if null, we are done
                    if (_Queue.First != null)
                    {
                        _Current = _Queue.First.Value;
                        ret = true;
                    }
                }

                return ret;
            }

            /// <summary>
            /// Clears the queue and sets the flag so the next MoveNext starts again from the root.
            /// Dispose calls this too.
            /// </summary>
            public void Reset()
            {
                if (_Queue != null)
                {
                    _Queue.Clear();
                }
                _IsReseted = true;
            }
        }
    }

}
